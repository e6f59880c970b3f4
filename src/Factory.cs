/*
 * Lets a finished structure take unit orders from its faction's order controller one at a time and
 * advances the held order each physics step. While it holds no order, it asks for one on the ticks
 * that GetTick(DELAY) allows. Once it gets one, it links itself as the order's factory and listens
 * for completion, cancellation and disabling, and each of these can release the order so the next
 * request can happen.
 */
using UnityEngine;

public class Factory : Structure {
    private const int DELAY = 5;

    public Target.Type constructionType;
    public Transform spawnPoint;

    public UnitOrder unitOrder { get; private set; }

    void Start() {
        RandomizeTick(20);
    }

    void FixedUpdate() {
        if (!ready) return;

        if (unitOrder == null) {
            if (GetTick(DELAY)) {
                unitOrder = faction.orderController.GetOrder(constructionType);

                if (unitOrder != null) {
                    unitOrder.SetFactory(this);
                    unitOrder.onCompleted += OnOrderFinished;
                    unitOrder.onCanceled += OnOrderFinished;
                    unitOrder.onDisabled += OnOrderDisabled;
                }
            }
        } else {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so the order advances by
            // physics time.
            unitOrder.Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// Runs on every disable notification but releases the order only when it is actually disabled;
    /// unlike OnOrderFinished, it also unlinks the factory.
    /// </summary>
    private void OnOrderDisabled(UnitOrder order) {
        if (order.disabled) {
            unitOrder.onCompleted -= OnOrderFinished;
            unitOrder.onCanceled -= OnOrderFinished;
            unitOrder.onDisabled -= OnOrderDisabled;
            unitOrder.SetFactory(null);
            unitOrder = null;
        }
    }

    private void OnOrderFinished(UnitOrder unitOrder) {
        unitOrder.onCompleted -= OnOrderFinished;
        unitOrder.onCanceled -= OnOrderFinished;
        unitOrder.onDisabled -= OnOrderDisabled;
        this.unitOrder = null;
    }

    protected override void OnDestroyed() {
        if (unitOrder != null) {
            unitOrder.onCompleted -= OnOrderFinished;
            unitOrder.onCanceled -= OnOrderFinished;
            unitOrder.onDisabled -= OnOrderDisabled;
            unitOrder.SetFactory(null);
            unitOrder = null;
        }
    }
}
