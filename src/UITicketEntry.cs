using System;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A lesson ticket icon with its count, "xN", as UIItemEntry shows an item.
/// </summary>
public class UITicketEntry : MonoBehaviour
{
	public Image iconImage;

	public Text countText;

	public MasterData_Ticket Ticket { get; private set; }

	public event Action<UITicketEntry> OnTapped;

	public void Initialize(MasterData_Ticket ticket, int count)
	{
		Ticket = ticket;
		countText.text = $"x{count}";
		countText.gameObject.SetActive(true);
	}

	public void OnTap()
	{
		if (OnTapped != null)
		{
			OnTapped(this);
		}
	}
}
