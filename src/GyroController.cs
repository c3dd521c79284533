/*
 * Turns the object with the device gyroscope and compares its Euler angles with those of
 * ModelContent, showing up/down/left/right hints and an aim tip. While the difference stays inside
 * a small window a countdown runs, and when it ends pickerCS.touchFunc is called once. Start must
 * run first: it finds the label objects and, through AttachGyro, builds the calibration and
 * reference rotations that Update combines with the live attitude. Update advances the countdown
 * state (isGetSeconds, CountdownTime, parseTime) through GetSeconds, and StopGetSeconds resets it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GyroController : MonoBehaviour
{
	private bool gyroEnabled = true;
	/// <summary>
	/// Share of the remaining angle the Slerp in Update covers each frame, so the camera eases
	/// toward the sensor attitude instead of jumping to it.
	/// </summary>
	private const float lowPassFilterFactor = .2f;

	/// <summary>
	/// Combined with the rotation fix in ResetBaseOrientation; its inverse becomes part of
	/// referenceRotation.
	/// </summary>
	private readonly Quaternion baseIdentity = Quaternion.Euler(90f, 0, 0);
	private readonly Quaternion landscapeRight = Quaternion.Euler(0, 0, 90f);
	private readonly Quaternion landscapeLeft = Quaternion.Euler(0, 0, -90f);
	private readonly Quaternion upsideDown = Quaternion.Euler(0, 0, 180f);

	private Quaternion cameraBase = Quaternion.identity;
	private Quaternion calibration = Quaternion.identity;
	private Quaternion baseOrientation = Quaternion.Euler(90f, 0, 0);
	private Quaternion baseOrientationRotationFix = Quaternion.identity;
	/// <summary>
	/// Inverse base orientation times inverse calibration, applied to each attitude reading before
	/// it is converted.
	/// </summary>
	private Quaternion referenceRotation = Quaternion.identity;

	private bool debug;
	private GameObject ModelContent;
	private GameObject labelUp;
	private GameObject labelDown;
	private GameObject labelRight;
	private GameObject labelLeft;
	private GameObject tip;
	private bool isPick;
	public picker pickerCS;
	public GameObject target;
	public GameObject countDown;
	private float timeScaleFactor = 1.0f;
	private float timeElapsed;
	private float lastTime;
	private float cdTime;
	/// <summary>
	/// Seconds left as computed by GetSeconds; it starts at 1 and is reset to 1, so the pick test
	/// below 0.1 cannot pass until a countdown has run.
	/// </summary>
	private float parseTime=1;
	private bool isGetSeconds;
	private float CountdownTime;
	private float aSecond;
	public AudioSource music;
	public GameObject errorAlert;
	protected void Start()
	{
		AttachGyro();
		ModelContent = GameObject.Find("ModelContent");
		labelUp = GameObject.Find("up");
		labelDown = GameObject.Find("down");
		labelRight = GameObject.Find("right");
		labelLeft = GameObject.Find("left");
		tip = GameObject.Find("瞄准提示");
		labelUp.SetActive(false);
		labelDown.SetActive(false);
		labelLeft.SetActive(false);
		labelRight.SetActive(false);
		tip.SetActive(false);
		countDown.SetActive(false);
		// Gives the model a 5° pitch and a random yaw from the integer range -180 to 179, so the
		// target starts in an unpredictable direction.
		ModelContent.transform.Rotate (5, UnityEngine.Random.Range (-180, 180), 0);
		UnityEngine.Input.gyro.enabled = true;

		errorAlert.SetActive (false);
		Debug.Log ("supportsGyroscope = " + SystemInfo.supportsGyroscope);
		// Without a gyroscope the alert stays visible until close() hides it.
		if (!SystemInfo.supportsGyroscope) {
			errorAlert.SetActive (true);
		}
	}

	protected void Update()
	{
		if (!UnityEngine.Input.gyro.enabled) return;

		var rot = this.transform.rotation;
		var rel = ModelContent.transform.rotation;
		// eulerAngles lie in [0, 360), so the differences below range over (-360, 360); for
		// example, x = 30 and x1 = 10 give 20, which shows the up hint.
		float x = rot.eulerAngles.x;
		float y = rot.eulerAngles.y;
		float x1 = rel.eulerAngles.x;
		float y1 = rel.eulerAngles.y;
		if (x - x1 >= 15 && x - x1 <= 180) {
			labelUp.SetActive (true);//上
			labelDown.SetActive (false);//下
		}
		else if(x - x1 < 360-15)
		{
			labelDown.SetActive (true);//下
			labelUp.SetActive (false);//上
		}

		// Left covers yaw differences in (0, 116.8) and (-243, -180); right covers (-180, 0) and
		// values above 180, so a wrapped difference of 200 counts as right.
		if (y - y1 > 0 && y - y1 < 116.8 || y - y1 > -243 && y - y1 < 0-180) {
			labelLeft.SetActive (true);//左
			labelRight.SetActive (false);//右
		}
		else if (y - y1 < 0 && y - y1 > 0 - 180 || y - y1 > 180) {
			labelRight.SetActive (true);//右
			labelLeft.SetActive (false);//左
		}
		// These checks override the hints set above: within 10° of yaw and 15° of pitch, no arrow
		// is shown on that axis.
		if (Mathf.Abs (y - y1) < 10) {
			labelRight.SetActive (false);
			labelLeft.SetActive (false);
		}
		if (Mathf.Abs (x - x1) < 15) {
			labelUp.SetActive (false);
			labelDown.SetActive (false);
		}
		if (Mathf.Abs (y - y1) < 15 && Mathf.Abs (x - x1) < 15) {
			tip.SetActive (true);
		} else {
			tip.SetActive (false);
		}
		// Time since the previous frame; lastTime is updated every frame, so the first aimed frame
		// adds only one frame's time.
		timeElapsed = Time.time - lastTime;
		if (isGetSeconds) {
			// With a 4 second target, parseTime = 4 - CountdownTime, clamped at 0; after 2.5 aimed
			// seconds it is 1.5 and the label shows 1.
			CountdownTime += timeElapsed * timeScaleFactor;
			SetCountdownTime (4.0f);
			GetSeconds();
		}
		lastTime = Time.time;

		Debug.Log ("xxxxxx    " + (x - x1));
		// The aim window is tighter than the tip's 15° window: a yaw difference from -3 to 1 and a
		// pitch difference from -5 to 5.
		if (y - y1 >= -3 && y - y1 <= 1 && x - x1 >= -5 && x - x1 <= 5) {//瞄准
			Debug.Log ("瞄准");
			isGetSeconds = true;
			if (!isPick) {
				countDown.SetActive (true);
			}
			countDown.gameObject.GetComponent<Text> ().text = "3";
			countDown.gameObject.GetComponent<Text> ().text = ((int)parseTime).ToString();
			target.transform.localScale = new Vector3 (1.2f, 1.2f, 0);
			if (!music.isPlaying) {
				music.Play ();
			}
			// isPick blocks a second pick while the aim is held; leaving the window clears it, so
			// a new aim can pick again.
			if (parseTime < 0.1 && !isPick) {
				isPick = true;
				countDown.SetActive (false);
				Debug.Log ("捕捉");
				StopGetSeconds ();
				pickerCS.touchFunc ();
			}
		} else {
			isPick = false;
			music.Stop ();
			StopGetSeconds ();
		}
		// The hints and the countdown keep working when the controller is detached; only the
		// rotation stops following the sensor.
		if (!gyroEnabled) return;
		// The target rotation is the yaw-only camera base times the recalibrated, converted
		// attitude.
		this.transform.rotation = Quaternion.Slerp(this.transform.rotation, this.cameraBase * (ConvertRotation(referenceRotation * UnityEngine.Input.gyro.attitude) * GetRotFix()), lowPassFilterFactor);
	}

	public void StopGetSeconds() {
		countDown.gameObject.GetComponent<Text> ().text = "3";
		countDown.SetActive (false);
		isGetSeconds = false;
		CountdownTime = 0.0f;
		parseTime = 1;
		target.transform.localScale = new Vector3 (1f, 1f, 0);
	}

	public void SetCountdownTime(float aTime) {
		cdTime = aTime;
	}
	public float GetSeconds() {
		// A positive cdTime counts down from that value; zero or less counts up from 0.
		if (cdTime > 0)
		{
			parseTime = cdTime - CountdownTime;
			if(parseTime < 0)
			{
				parseTime = 0;
			}
		}
		else
		{
			parseTime = CountdownTime;
		}
		// The return value is the seconds part modulo 60; Update ignores it and reads parseTime
		// directly.
		aSecond = parseTime%60;
		return aSecond;
	}

	protected void OnGUI()
	{
		// Debug overlay that shows both yaw values and offers toggles for the sensor and the
		// controller plus reset buttons; it does nothing unless debug is set.
		if (!debug) return;

		float y1 = this.transform.rotation.eulerAngles.y;
		float y2 = ModelContent.transform.rotation.eulerAngles.y;
		GUILayout.Label (">> " + y1);
		GUILayout.Label (">> " + y2);
		GUILayout.Label (">> " + (y1-y2));

		if (GUILayout.Button("On/off gyro: " + UnityEngine.Input.gyro.enabled, GUILayout.Height(30)))
			UnityEngine.Input.gyro.enabled = !UnityEngine.Input.gyro.enabled;

		if (GUILayout.Button("On/off gyro controller: " + this.gyroEnabled, GUILayout.Height(30)))
			if (this.gyroEnabled)
				this.DetachGyro();
			else this.AttachGyro();

		if (GUILayout.Button("Reset camera rotation", GUILayout.Height(30)))
			this.transform.rotation = Quaternion.identity;

		if (GUILayout.Button("Reset gameObject", GUILayout.Height(30)))
			ModelContent.transform.Rotate (0, UnityEngine.Random.Range (-180, 180), 0);
	}

	public void close() {
		errorAlert.SetActive (false);
	}

	private void AttachGyro()
	{
		this.gyroEnabled = true;
		this.ResetBaseOrientation();
		this.UpdateCalibration(true);
		this.UpdateCameraBaseRotation(true);
		this.RecalculateReferenceRotation();
	}

	private void DetachGyro()
	{
		this.gyroEnabled = false;
	}

	private void UpdateCalibration(bool onlyHorizontal)
	{
		if (onlyHorizontal) {
			// Maps the device's back direction through the attitude and drops z, which keeps only
			// its horizontal heading.
			var fwd = UnityEngine.Input.gyro.attitude * (-Vector3.forward);
			fwd.z = 0;
			// A reading that points straight along z flattens to zero, which has no direction, so
			// identity is used instead.
			if (fwd == Vector3.zero) {
				calibration = Quaternion.identity;
			} else {
				calibration = (Quaternion.FromToRotation(baseOrientationRotationFix*Vector3.up, fwd));
			}
		} else {
			calibration = UnityEngine.Input.gyro.attitude;
		}
	}

	private void UpdateCameraBaseRotation(bool onlyHorizontal)
	{
		if (onlyHorizontal) {
			var fwd = transform.forward;
			// Flattening forward onto the ground plane keeps only the camera's yaw in cameraBase.
			fwd.y = 0;
			if (fwd == Vector3.zero) {
				cameraBase = Quaternion.identity;
			} else {
				cameraBase = Quaternion.FromToRotation(Vector3.forward, fwd);
			}
		} else {
			cameraBase = transform.rotation;
		}
	}

	private static Quaternion ConvertRotation(Quaternion q)
	{
		// Negating z and w gives the same rotation as negating x and y, because q and -q are equal
		// rotations; this mirrors the gyroscope's right-handed attitude into Unity's left-handed
		// frame.
		return new Quaternion(q.x, q.y, -q.z, -q.w);
	}

	private Quaternion GetRotFix()
	{
		// Returns identity, so baseOrientation equals baseIdentity and calibration is measured
		// against plain up.
		return Quaternion.identity;
	}

	private void ResetBaseOrientation()
	{
		baseOrientationRotationFix = GetRotFix();
		baseOrientation = baseOrientationRotationFix * baseIdentity;
	}

	private void RecalculateReferenceRotation()
	{
		// Needs baseOrientation and calibration to be current, which AttachGyro ensures by calling
		// ResetBaseOrientation and UpdateCalibration first.
		referenceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
	}
}
