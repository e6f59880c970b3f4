/*
 * Supplies a position and dispellRange to the fog of war through FogDispeller, lazily caches the
 * scene's FogOfWar, and draws that range as a cyan editor sphere.
 */
using UnityEngine;


public class DefaultFogDispeller:AObject, FogDispeller{

	private FogOfWar fogOfWarReference;
	protected FogOfWar fogOfWar{
		get{
			if(fogOfWarReference == null){
				fogOfWarReference = FogOfWar.Find();
			}
			return fogOfWarReference;
		}
	}


	public float dispellRange = 10f;

	public float GetRange()
	{
		return dispellRange;
	}

	public Vector3 GetPosition()
	{
		return this.position;
	}



	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(position, dispellRange);
	}

}
