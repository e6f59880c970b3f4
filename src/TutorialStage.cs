/*
 * Base tutorial step: subclasses start their work in Init and call Complete, which notifies the
 * subscribed tutorial.
 */
using System;
using UnityEngine;

public class TutorialStage : MonoBehaviour
{
	public string description;
	public Tutorial tutorial;

	public event Action<TutorialStage> onCompleted;

	public virtual void Init()
	{}

	public virtual void Complete()
	{
		if(onCompleted != null) {
			onCompleted(this);
		}
	}
}
