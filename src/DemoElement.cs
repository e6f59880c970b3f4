/*
 * Base for demo scene pieces; DemoScenario calls Init with the faction each piece belongs to.
 */
using UnityEngine;

public class DemoElement : MonoBehaviour
{
    public virtual void Init(Faction faction)
    {
    }
}
