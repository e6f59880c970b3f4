/*
 * Bar of order buttons that mirrors a unit order queue. Init takes a fixed pool of buttons. Each
 * added order claims the first free button, which shows a rendered icon and the order's progress,
 * and the button is released when the order is cancelled or completed. Active buttons are centred
 * in a row and glide to their slots on unscaled time, while a newly added button jumps straight to
 * its slot. Clicking cancels the order at the button's position in activeButtons, so that list
 * must stay in the controller's queue order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrdersBar : UIController {
	/// <summary>
	/// Keeps one button's target local position and eases its transform toward it on each Update.
	/// </summary>
	private class AnimatedSpot {
		public float smooth;

		private Transform transform;
		private Vector3 velocity;
		
		public AnimatedSpot (Transform transform, float smooth) {
			this.transform = transform;
			this.smooth = smooth;
			position = transform.localPosition;
		}

		public Vector3 position { get; private set; }
		
		/// <summary>
		/// With animate, only the target is stored for Update; without it, the transform also moves
		/// at once.
		/// </summary>
		public void SetPosition (Vector3 position, bool animate = true) {
			if(animate) {
				this.position = position;
			} else {
				this.position = transform.localPosition = position;
			}
		}
		
		/// <summary>
		/// SmoothDamp's smooth time is smooth times the frame time, e.g. smooth 1 at 60 fps gives
		/// about 0.017 s.
		/// </summary>
		public void Update (float deltaTime) {
			if(transform.localPosition != position) {
				transform.localPosition = Vector3.SmoothDamp(transform.localPosition, position, ref velocity, smooth * deltaTime, Mathf.Infinity, deltaTime);
			}
		}
	}

    public PlaneTreeEditor backgroundEditor;
	public float buttonsAnimationSmooth = 1f;
	public float backgroundBorderOffset;
	public float buttonsOffset;

	/// <summary>
	/// Buttons bound to orders, in queue order; OnButtonClicked uses the index in this list.
	/// </summary>
	public List<UIButton> activeButtons = new List<UIButton>();
	public List<UIButton> freeButtons = new List<UIButton>();
    public UIButton[] orderButtons;

    private UnitOrdersController ordersContoller;
    private UnitRenderer unitRenderer;

    /// <summary>
    /// Links each order to its button so progress updates and removal can find it.
    /// </summary>
    private Dictionary<UnitOrder, UIButton> buttonsMap = new Dictionary<UnitOrder, UIButton>();
    private Dictionary<UIButton, AnimatedSpot> buttonsSpots = new Dictionary<UIButton, AnimatedSpot>();
	
	/// <summary>
	/// Call once only: Dictionary.Add throws on a second call with the same buttons. Every button
	/// starts disabled and in the free pool.
	/// </summary>
	public void Init (UnitOrdersController controller) {
		ordersContoller = controller;
		ordersContoller.onOrderAdded += OnOrderAdded;
		ordersContoller.onOrderCanceled += OnOrderRemoved;
		ordersContoller.onOrderCompleted += OnOrderRemoved;
        for (int i = 0; i < orderButtons.Length; i++) {
			UIButton button = orderButtons[i];
            button.onClicked += OnButtonClicked;
            button.disable = true;
			buttonsSpots.Add(button, new AnimatedSpot(button.transform, buttonsAnimationSmooth));
        }
	    freeButtons.AddRange(orderButtons);
		unitRenderer = UnitRenderer.Find();
	}

    private void Update () {
		if(show) {
			// Unscaled time keeps the animation running while Time.timeScale is zero.
			float deltaTime = Time.unscaledDeltaTime;
			for(int i = 0; i < activeButtons.Count; i++) {
				buttonsSpots[activeButtons[i]].Update(deltaTime);
			}
		}
    }
	
	/// <summary>
	/// With no free button, the order is not shown and OnOrderRemoved later ignores it.
	/// </summary>
	private void OnOrderAdded (UnitOrdersController controller, UnitOrder order) {
		if(freeButtons.Count > 0) {
            UIButton availableButton = freeButtons[0];
            UIOrderButtonView buttonView = (UIOrderButtonView)availableButton.view;
			if(unitRenderer != null) {
				unitRenderer.RenderUnit(order.platformIndex, order.weaponIndex, buttonView.icon);
			}
			buttonView.progress = order.progress;
			order.onUpdated += OnOrderUpdated;
			buttonsMap.Add(order, availableButton);
			activeButtons.Add(availableButton);
            freeButtons.Remove(availableButton);
			availableButton.disable = false;
			// Passing the new button makes it snap to its slot while the existing buttons glide.
			UpdateButtonsLocation(availableButton);
        }
	}
	
	/// <summary>
	/// The remaining buttons are laid out again, and all of them glide.
	/// </summary>
	private void OnOrderRemoved (UnitOrdersController controller, UnitOrder order) {
		if(buttonsMap.ContainsKey(order)) {
			UIButton button = buttonsMap[order];
			button.disable = true;
			order.onUpdated -= OnOrderUpdated;
            activeButtons.Remove(button);
            freeButtons.Add(button);
			buttonsMap.Remove(order);
			UpdateButtonsLocation();
		}
	}
	
	private void OnOrderUpdated (UnitOrder order) {
		UIOrderButtonView buttonView = (UIOrderButtonView)buttonsMap[order].view;
        buttonView.progress = order.progress;
	}
	
	/// <summary>
	/// The button's index in activeButtons is taken as the order's index in the controller.
	/// </summary>
	private void OnButtonClicked (UIButton button) {
		ordersContoller.CancelOrder(activeButtons.IndexOf(button));
	}
	
	/// <summary>
	/// Centres count buttons around zero, spaced by buttonsOffset. An odd count puts the middle
	/// button at zero, e.g. 3 buttons at -1, 0 and +1 offsets. An even count shifts them half a
	/// step, e.g. 2 buttons at -0.5 and +0.5.
	/// </summary>
	private void UpdateButtonsLocation (UIButton addedButton = null) {
		int count = activeButtons.Count;
		Vector3 offset = Vector3.zero;
		if((count & 1) == 1) {
			offset = Vector3.left * ((int)(count * 0.5f)) * buttonsOffset;
		} else {
			offset = Vector3.left * ((int)(count * 0.5f)) * buttonsOffset + Vector3.right * buttonsOffset / 2;
		}
		for(int i = 0; i < count; i++) {
			UIButton button = activeButtons[i];
			buttonsSpots[button].SetPosition(offset + Vector3.right * buttonsOffset * i, button != addedButton);
		}
	}
	
	/// <summary>
	/// Moves a button between pools without touching buttonsMap, its enabled state or the layout;
	/// returns null when the pool is empty.
	/// </summary>
	public UIButton AddOrderButton () {
		if(freeButtons.Count > 0) {
			UIButton button = freeButtons[0];
			freeButtons.RemoveAt(0);
			activeButtons.Add(button);
			return button;
		}
		return null;
	}
	
	/// <summary>
	/// An index at or past the active count is ignored.
	/// </summary>
	public void RemoveOrderButton (int index) {
		if(index < activeButtons.Count) {
			freeButtons.Add(activeButtons[index]);
			activeButtons.RemoveAt(index);
		}
	}
}
