// Stand-in for the Unity engine: Toggle (a click flips isOn and raises onValueChanged) and ToggleGroup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> {}

		bool isOnValue;
		ToggleGroup groupValue;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public bool isOn
		{
			get { return isOnValue; }
			set
			{
				if (isOnValue == value)
					return;
				isOnValue = value;
				// The group's own enabled state is not checked here, unlike Unity, which notifies
				// the group only while it is active and enabled.
				if (groupValue != null && IsActive() && (isOnValue || (!groupValue.AnyTogglesOn() && !groupValue.allowSwitchOff)))
				{
					isOnValue = true;
					groupValue.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(isOnValue);
			}
		}

		public ToggleGroup group
		{
			get { return groupValue; }
			set { SetToggleGroup(value, true); }
		}

		// The toggle is registered with its group only while it is active and enabled.
		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup oldGroup = groupValue;
			if (groupValue != null)
				groupValue.toggles.Remove(this);
			if (setMemberValue)
				groupValue = newGroup;
			if (newGroup != null && IsActive() && !newGroup.toggles.Contains(this))
				newGroup.toggles.Add(this);
			if (newGroup != null && newGroup != oldGroup && isOnValue && IsActive())
				newGroup.NotifyToggleOn(this);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(groupValue, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		/// <summary>
		/// Any pointer button flips the toggle in this stub, whereas Unity's Toggle ignores clicks
		/// other than the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		internal List<Toggle> toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		internal bool AnyTogglesOn()
		{
			return toggles.Any(t => t.isOn);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in toggles.ToList())
				if (other != toggle)
					other.isOn = false;
		}
	}
}
