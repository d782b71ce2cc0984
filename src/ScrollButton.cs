/*
 * A Button that plays a shrink-and-bounce scale animation when clicked; ItemClick plays it and
 * fires onClick from code. The pointer down, up and exit overrides skip the base calls, so
 * Selectable's press and exit state changes don't run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ScrollButton : Button
{

    private bool didScroll;

    public override void OnPointerClick(PointerEventData eventData)
    {
        Animate();
        base.OnPointerClick(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        didScroll = eventData.dragging;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        didScroll = eventData.dragging;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
    }

    private void Animate()
    {
        // Shrinks to 0.85 over 0.1s, holds 0.05s, then springs back to full size with an
        // overshooting ease.
        LTSeq sequence = LeanTween.sequence(true);
        sequence.append(LeanTween.scale(this.gameObject, new Vector3(0.85f, 0.85f, 0.85f), 0.1f));
        sequence.append(0.05f);
        sequence.append(LeanTween.scale(this.gameObject, Vector3.one, 0.1f).setEaseOutBack());
    }

    public void ItemClick()
    {
        Animate();
        GetComponent<Button>().onClick.Invoke();
    }
}
