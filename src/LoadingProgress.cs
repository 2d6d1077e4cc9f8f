/*
 * Loading bar that callers reach through the static Instance, which points at the last instance to
 * wake and is null until one does. isInitialized is set on wake and cleared on disable.
 */
using UnityEngine;
using TorreDor;

public class LoadingProgress : MonoBehaviour
{
	public UISprite progressBar;

	private static LoadingProgress _instance;
	/// <summary>
	/// Default cap of 0.05, which is only stored and returned here.
	/// </summary>
	private float _fMaxProgress = 0.05f;
	private float lastValue = 2f;
	private float BASE = 100;
	public bool isInitialized;

    public static LoadingProgress Instance
    {
        get {return _instance;}
    }
	

    void Awake()
    {
        _instance = this;
		isInitialized = true;
		lastValue = 0;
    }
	
	void OnDisable()
	{
		this.isInitialized = false;
	}
	
	public void SetProgress(float value)
	{
		this.progressBar.fillAmount = value;
	}
	public void SetMaxProgress(float value)
	{
		this._fMaxProgress = value;
	}
	public float GetMaxProgress()
	{
		return _fMaxProgress;
	}
	public float GetProgress()
	{
		return progressBar.fillAmount;
	}

}
