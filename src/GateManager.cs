/*
 * Component holding two Transform fields and an OnEnable hook with no body.
 */
using UnityEngine;

public class GateManager : MonoBehaviour
{
    Transform MainMission, OtherMissionPanel;


    public void OnEnable()
    {

    }
}
