/*
 * Reports this item to ToolSelectionScene.SelectedItem, reveals its sub-item panel and plays a
 * sound and particle burst when ShowSubItems runs. HideSubItems only hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class EatingItems : MonoBehaviour
{
    public GameObject subItems;
    public Image image;
    public Sfx sfx;
    public AudioClip itemApply;
    public ParticleSystem ps;
    public ToolSelectionScene decoration;

    private void Start()
    {
        
    }

    public void ShowSubItems()
    {
        decoration.SelectedItem(this);
        subItems.SetActive(true);
        sfx.PlaySoundEffect(itemApply);
        ps.Play();
    }

    public void HideSubItems()
    {
        subItems.SetActive(false);
    }
}
