/*
 * Tracks whether its position lies within any fog dispeller's range, polling FogOfWar on fixed
 * updates and calling the overridable OnVisiblityUpdated only when the answer changes.
 */
using UnityEngine;

public class DefaultFogTracker : AObject
{
	private const int DELAY = 5;



	protected bool visible;
	protected FogOfWar fogOfWar;
    

	void OnEnable()
	{
		if(fogOfWar != null){
			OnVisiblityUpdated(fogOfWar.CheckVisibility(position) );
		} 
	}


	// Use this for initialization
	void Start ()
	{
		fogOfWar = FogOfWar.Find();
		OnVisiblityUpdated(fogOfWar.CheckVisibility(position) );
	}
	
	void FixedUpdate ()
	{
		if(GetTick(DELAY))
		{
			bool isVisible = fogOfWar.CheckVisibility(position);

			if(visible != isVisible){
				OnVisiblityUpdated(isVisible);
			}

		}
	}


	/// <summary>
	/// Overrides should call this base so visible stays in step; otherwise every poll sees a change
	/// and fires again.
	/// </summary>
	public virtual void OnVisiblityUpdated(bool value)
	{
		visible = value;
	}
}
