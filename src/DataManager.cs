using UnityEngine;

/// <summary>
/// Empty component: Start and Update hold no logic, so adding it to a scene has no effect.
/// </summary>
public class DataManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
