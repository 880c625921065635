using UnityEngine;

/// <summary>
/// Empty component.
/// </summary>
public class UnitRecruit : MonoBehaviour
{
    //UnitInfo，直接作为参数传入了这里


    // Start is called before the first frame update
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
}
