/*
 * Base for unit component animations; every hook is an empty virtual method that subclasses
 * override.
 */
using UnityEngine;

public class UnitComponentAnimation : AObject {

	public virtual void Init( UnitComponent component ) {
	}
	public virtual void Play( bool visible = true ) { 
	}
	public virtual void UpdateAnimation( float deltaTime, bool visible = true ) { }
	public virtual void Release() {
	}
}
