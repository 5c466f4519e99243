using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A ScrollRect that reports whether a drag is under way, from its start to its end.
/// </summary>
public class ScrollRectNested : ScrollRect {
	public bool IsDragging { get; private set; }

	public override void OnBeginDrag(PointerEventData eventData) {
		IsDragging = true;
		base.OnBeginDrag(eventData);
	}

	public override void OnEndDrag(PointerEventData eventData) {
		base.OnEndDrag(eventData);
		IsDragging = false;
	}
}
