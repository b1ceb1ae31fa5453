/*
 * Calling StartEffect removes the GameObject this component is attached to.
 */
using UnityEngine;

public class ClearEffect : MonoBehaviour
{

    public void StartEffect()
    {
        Destroy( gameObject );
    }
}
