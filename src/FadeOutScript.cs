using UnityEngine;

/// <summary>
/// Attaching this component has no effect, since both callbacks are empty.
/// </summary>
public class FadeOutScript : MonoBehaviour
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
