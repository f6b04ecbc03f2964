/*
 * Component whose only member is an empty Start, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineCountdownScoreViewController : MonoBehaviour
{
    void Start()
    {
        
    }
}
