/*
 * Shows or hides an AR target's content as Vuforia reports tracking changes. Start registers this
 * object with the TrackableBehaviour on the same GameObject, which then calls
 * OnTrackableStateChanged. A DETECTED or TRACKED status enables every Renderer, Collider and
 * WireframeBehaviour on it and beneath it, and every other status disables them.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the ITrackableEventHandler interface.
    /// </summary>
    public class WireframeTrackableEventHandler : MonoBehaviour,
                                                  ITrackableEventHandler
    {
        #region PRIVATE_MEMBER_VARIABLES
        
        /// <summary>
        /// Stays null when the GameObject has no TrackableBehaviour, and then no handler is
        /// registered.
        /// </summary>
        private TrackableBehaviour mTrackableBehaviour;
        
        #endregion // PRIVATE_MEMBER_VARIABLES

        #region UNTIY_MONOBEHAVIOUR_METHODS

        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }


        #endregion // UNTIY_MONOBEHAVIOUR_METHODS

        #region PUBLIC_METHODS

        /// <summary>
        /// Implementation of the ITrackableEventHandler function called when the
        /// tracking state changes.
        /// </summary>
        public void OnTrackableStateChanged(
            TrackableBehaviour.Status previousStatus,
            TrackableBehaviour.Status newStatus)
        {
            // Only these two states count as found, and any other new status hides the content
            // whatever the previous one was. previousStatus is not read.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED)
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost();
            }
        }

        #endregion // PUBLIC_METHODS

        #region PRIVATE_METHODS


        private void OnTrackingFound()
        {
            // Passing true includes inactive children, so components under deactivated objects are
            // switched as well. This GameObject's own components are included too.
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
            var wireframeBehaviours = GetComponentsInChildren<WireframeBehaviour>(true);

            // Enable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = true;
            }

            // Enable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = true;
            }

            // Wireframe drawing is toggled together with rendering, so it appears and disappears
            // with the model.
            foreach (var component in wireframeBehaviours)
            {
                component.enabled = true;
            }


            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
        }


        private void OnTrackingLost()
        {
            // Components are fetched again on each change, so children added after Start are also
            // covered.
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
            var wireframeBehaviours = GetComponentsInChildren<WireframeBehaviour>(true);

            // Disable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = false;
            }

            // Disable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = false;
            }
           
            foreach (var component in wireframeBehaviours)
            {
                component.enabled = false;
            }


            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
        }
        #endregion // PRIVATE_METHODS
    }
}
