// Stand-in for the Android toast plug-in: there is no device, so the message is printed.
using UnityEngine;

public class ShowToast : MonoBehaviour
{
    public void showToastOnUiThread(string toastString)
    {
        Debug.Log("Toast: " + toastString);
    }
}
