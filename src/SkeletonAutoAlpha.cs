/*
 * Copies an NGUI widget's alpha onto the Spine skeleton below this object. With overrideWidget
 * set, the widget is found from overrideRoot upward on enable and again whenever overrideRoot's
 * parent changes. Update touches the skeleton only when the alpha differs from the last value
 * applied.
 */
using UnityEngine;
using Spine.Unity;

public class SkeletonAutoAlpha : MonoBehaviour 
{
	public SkeletonAnimation skeletons;
	/// <summary>
	/// This starts at 0 unless set, so an opaque widget is applied on the first frame.
	/// </summary>
	public float oldAlpha; //the saved old alpha
	public UIWidget widget;
	public bool overrideWidget;
	public Transform overrideRoot;	//If set to override widget, will look at upper most parent
	private Transform oldParent; //for checking if root has varied
	public bool IsStaticSkeleton;

	void Start() {
		if (overrideWidget && !IsStaticSkeleton) {
			oldParent = overrideRoot.parent;
		}
	}

	void OnEnable () 
	{
		if (overrideWidget) {
			widget = overrideRoot.GetComponentInParent<UIWidget>();
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (overrideWidget && oldParent != overrideRoot.parent) {
			widget = overrideRoot.GetComponentInParent<UIWidget>();
			oldParent = overrideRoot.parent;
		}

		if (widget != null && widget.alpha != oldAlpha)
		{
			skeletons = GetComponentInChildren<SkeletonAnimation>();
			if (skeletons != null)
			{
				skeletons.skeleton.A = widget.alpha;
			}
			oldAlpha = widget.alpha;
		}
	}
}
