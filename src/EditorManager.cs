using UnityEngine;

/// <summary>
/// Empty component: Start and Update do nothing here.
/// </summary>
public class EditorManager : MonoBehaviour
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
