/*
 * Drives an animated button that invokes OnClick on mouse press and, when repeatable, keeps
 * invoking it while held at shrinking intervals. The static selectedControl holds the one
 * non-repeatable button left showing Pressed, so pressing another button first resets it to
 * Normal. Disabling also drops the selection.
 */
using UnityEngine;
using System.Collections;

public class CircleButtonControl : MonoBehaviour {
	private static int DISABLED = Animator.StringToHash("Disabled");
	private static int PRESSED = Animator.StringToHash("Pressed");
	private static int NORMAL = Animator.StringToHash("Normal");
	
	public static CircleButtonControl selectedControl = null;
	
	public UnityEngine.Events.UnityEvent OnClick;
	
	float buttonRepeatWait = 0.75f;
	float buttonDecrement = 0.25f;
	bool down;
	bool is_enabled = true;
	bool held;
	[System.NonSerialized]
	public bool repeatable;
	
	Animator anim;
	
	void Start() {
		anim = GetComponent<Animator>();
	}
	
	public bool Pressed {
		get {
			return down;
		}
	}
	public bool Enabled {
		get {
			return is_enabled;
		}
		set {
			if (value) {
				// Leaves the Disabled state only if layer 0 is in it, so enabling a button that is
				// already enabled sends no trigger.
				if (anim.GetCurrentAnimatorStateInfo(0).shortNameHash == DISABLED) {
					anim.SetTrigger("Normal");
				}
			}
			else {
				triggerIfNeeded("Disabled", DISABLED);
				down = false;
				if (this == selectedControl) {
					selectedControl = null;
				}
			}
			
			is_enabled = value;
		}
	}
	
	/// <summary>
	/// Sets the trigger only when layer 0 is not already in the state with that hash, avoiding
	/// queued repeat triggers, and reports whether it fired.
	/// </summary>
	bool triggerIfNeeded(string trigger, int hash) {
		if (anim.GetCurrentAnimatorStateInfo(0).shortNameHash != hash) {
			anim.SetTrigger(trigger);
			return true;
		}
		
		return false;
	}
	
	void Awake() {
		if (OnClick == null) {
			OnClick = new UnityEngine.Events.UnityEvent();
		}
	}
	
	public static void ClearSelectedControl() {
		if (selectedControl != null) {
			CircleButtonControl last = selectedControl;
			selectedControl = null;
			last.triggerIfNeeded("Normal", NORMAL);
			last.down = false;
		}
	}
	
	public void Select() {
		// Repeatable buttons never become selected, so they return to Normal on release.
		if (repeatable) {
			return;
		}
		
		if (selectedControl != this) {
			ClearSelectedControl();
			selectedControl = this;
		}
		
		triggerIfNeeded("Pressed", PRESSED);
	}
	
	IEnumerator RepeatButton() {
		float s = buttonRepeatWait;
		while (held) {
			yield return new WaitForSeconds(s);
			if (down && held) {
				OnClick.Invoke();
			}
			// Waits go 0.75, 0.5, 0.25, then stay at the 0.1 floor, and each wait rechecks down
			// and held before clicking.
			s = Mathf.Max(s-buttonDecrement, 0.1f);
		}
	}
	
	void OnMouseDown() {
		if (this != selectedControl) {
			ClearSelectedControl();
		}
		
		if (is_enabled) {
			triggerIfNeeded("Pressed", PRESSED);
			down = true;
			held = true;
			Select();
			OnClick.Invoke();
			if (repeatable) {
				StartCoroutine(RepeatButton());
			}
		}
	}
	
	void OnMouseUp() {
		// A selected button keeps its Pressed look after release.
		if (is_enabled && this != selectedControl) {
			triggerIfNeeded("Normal", NORMAL);
		}
		down = false;
		held = false;
		StopAllCoroutines();
	}
}
