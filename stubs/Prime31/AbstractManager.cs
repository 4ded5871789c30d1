// Stand-in for the Prime31 plug-ins' manager base: a MonoBehaviour that the native side sends its
// events to. Not the Prime31 library.
using UnityEngine;

namespace Prime31
{
    public class AbstractManager : MonoBehaviour
    {
    }
}
