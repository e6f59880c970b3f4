/*
 * Deals damage to Target objects, either at once or after a delay. Delayed hits are kept as Hit
 * records in a list and counted down each physics step, then delivered and returned to a queue for
 * reuse. Find caches a scene lookup of the single controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HitController : MonoBehaviour
{
    private static HitController controllerReference;

    private List<Hit>  hits = new List<Hit>();
    private Queue<Hit> pool = new Queue<Hit>();

    public static HitController Find()
    {
        if (controllerReference == null)
        {
            controllerReference = FindObjectOfType<HitController>();
        }

        return controllerReference;
    }

    private void AddHit(Target target, float damage, float delay, Target source)
    {
        Hit hit;

        // Reuses a pooled record when one is free, so steady delayed damage does not allocate a
        // new Hit each time.
        if (pool.Count > 0)
        {
            hit = pool.Dequeue();
        }
        else
        {
            hit = new Hit();
        }

        hit.Init(target, damage, delay, source);

        hits.Add(hit);
    }

    private void RemoveHit(Hit hit)
    {
        pool.Enqueue(hit);
        hits.Remove(hit);
    }

    public void Add(Target target, float damage, float delay = 0f, Target source = null)
    {
        // A delay of zero or below skips the queue; immediate damage reaches only live targets.
        if (delay > 0f)
        {
            AddHit(target, damage, delay, source);
        }
        else if (target.alive)
        {
            target.Hit(new Damage(damage, source));
        }
    }

    private void FixedUpdate()
    {
        float timePassed = Time.deltaTime;

        if (timePassed > 0f)
        {
            int i = 0;

            // When a hit is removed, the next one shifts into index i, so i only advances for hits
            // that stay.
            while (i < hits.Count)
            {
                Hit hit = hits[i];
                // With a 0.02 step, a delay of 0.05 becomes 0.03, then 0.01, then -0.01, so the
                // hit lands on the third step.
                float timer = hit.delay - timePassed;

                if (timer <= 0f)
                {
                    // Whether the target is alive is checked at delivery, not when the hit was
                    // queued.
                    if (hit.target.alive)
                    {
                        hit.target.Hit(new Damage(hit.damage, hit.source));
                    }

                    RemoveHit(hit);
                }
                else
                {
                    hit.delay = timer;
                    i++;
                }
            }
        }
    }

    private class Hit
    {
        public Target target;
        public Target source;
        public float  damage;
        public float  delay;

        public void Init(Target target, float damage, float delay, Target source)
        {
            this.target = target;
            this.damage = damage;
            this.delay  = delay;
            this.source = source;
        }
    }
}
