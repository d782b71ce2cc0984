/*
 * Rotates a clickable promo banner through a fixed list of store package ids and matching sprites.
 * It advances every 10 seconds and keeps the next index in PlayerPrefs, so each scene load
 * continues the cycle; a click opens the store page of the id being shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CustomBanner : MonoBehaviour
{
    public Image banner;
    public Sprite[] bannerSprites;
    string[] links = new string[] { "com.belbemex.girls.babykidscare.free", "com.belbemex.ultimate.slime", "com.belbemex.my.daily.makeup.salon.secrets.star.girl",
        "com.tallelin.wedding.rental.limo.service", "com.belbemex.educational.games.my.little.mermaid","com.belbemex.princess.perfect.manicure.NailSalon","com.tallelin.girlgames.makeup.salon.princess.wedding"};

    string linkToAd;

    void Start()
    {
        SetBanner();
    }

    void SetBanner()
    {
        int i = PlayerPrefs.GetInt("Loading Banner");

        // The stored index advances and wraps. With 7 ids, a stored 6 shows the last entry and
        // stores 0 for next time. An index never stored reads as 0.
        if (i < links.Length - 1)
        {
            PlayerPrefs.SetInt("Loading Banner", i + 1);
        }
        else
        {
            PlayerPrefs.SetInt("Loading Banner", 0);
        }

        linkToAd = links[i];
        banner.sprite = bannerSprites[i];

        if (!IsInvoking("RefreshBanner"))
        {
            InvokeRepeating("RefreshBanner", 10f, 10f);
        }
    }

    void RefreshBanner()
    {
        SetBanner();
    }

    public void BannerClicked()
    {
        Application.OpenURL("market://details?id=" + linkToAd);
    }
}
