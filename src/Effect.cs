/*
 * Base for pooled effects. Instantiate takes a copy of this object from SceneResources at the
 * given pose, activates it and returns its component. Remove detaches the object, deactivates it
 * and hands it back to the pool.
 */
using UnityEngine;

public class Effect : AObject
{
    public Effect Instantiate(Vector3 position, Quaternion rotation)
    {
        GameObject go = SceneResources.Pop(gameObject, position, rotation);
        go.SetActive(true);
        
        return go.GetComponent<Effect>();
    }

    public Effect Instantiate(Vector3 position, Quaternion rotation, Transform parent)
    {
        Effect effect = Instantiate(position, rotation);
        effect.parent = parent;

        return effect;
    }

    public virtual Effect Instantiate(Vector3 position, params Quaternion[] rotations)
    {
        return null;
    }

    /// <summary>
    /// Works like the first overload but returns the component of type T, which is null if the copy
    /// has none.
    /// </summary>
    public T Instantiate<T>(Vector3 position, Quaternion rotation) where T : Effect
    {
        GameObject go = SceneResources.Pop(gameObject, position, rotation);
        go.SetActive(true);

        return go.GetComponent<T>();
    }

    public virtual void Remove()
    {
        parent = null;
        
        gameObject.SetActive(false);
        SceneResources.Push(gameObject);
    }
}
