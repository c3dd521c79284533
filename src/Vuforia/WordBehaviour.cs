/*
 * Concrete subclass of WordAbstractBehaviour that adds no members of its own.
 */
using UnityEngine;


namespace Vuforia
{
    public class WordBehaviour : WordAbstractBehaviour
    {
    }
}
