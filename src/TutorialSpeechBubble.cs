/*
 * Drives a tutorial bubble through Animator triggers. SetText only stores the text, and the label
 * stays empty until ShowText copies it in.
 */
using UnityEngine;

public class TutorialSpeechBubble : MonoBehaviour {
    private string currentText = "";
    public UILabel bubbleLabel;
    public Animator animator;

    void Start() {
        bubbleLabel.text = "";
    }

    public void SetText(string text) {
        currentText = text;
    }

    public void Show() {
        // From HIDDEN the label is cleared and the bubble comes in, and when it is already IN,
        // outin cycles it; Show ignores any other state.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("HIDDEN")) {
            bubbleLabel.text = "";
            SetAnimatorTrigger("in");
        } else if (animator.GetCurrentAnimatorStateInfo(0).IsName("IN")) {
            SetAnimatorTrigger("outin");
        }
    }

    public void Hide() {
        SetAnimatorTrigger("hide");
    }

    public void JustOut() {
        SetAnimatorTrigger("out");
    }

    public void ShowText() {
        bubbleLabel.text = currentText;
    }

    public void HideText() {
        bubbleLabel.text = "";
    }

    private void SetAnimatorTrigger(string trigger) {
        // Triggers fire only while the object is active, and all four are reset first so a stale
        // one cannot cause a later transition.
        if (gameObject.activeInHierarchy) {
            animator.ResetTrigger("in");
            animator.ResetTrigger("out");
            animator.ResetTrigger("outin");
            animator.ResetTrigger("hide");

            animator.SetTrigger(trigger);
        }
    }
}
