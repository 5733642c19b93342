using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The home screen's 3D stage: the characters of the current deck, each as its home model, stand
/// in a ring on a turntable around ModelRoot, and the one turned towards the front is the leader
/// shown to the player. A swipe turns the table by one place; a tap on a model turns it to the
/// front and plays one of its home voice lines. The models are loaded by the main scene's
/// MainSceneModelLoader, in the deck's order, the deck's first character in front.
/// </summary>
public class Home3DController : MonoBehaviour
{
	public static Home3DController Instance { get; private set; }

	/// <summary>
	/// The turntable: the models' places are made around it, and it turns.
	/// </summary>
	public Transform ModelRoot;

	/// <summary>
	/// Distance of each place from the centre of the turntable.
	/// </summary>
	public float Radius = 1.5f;

	/// <summary>
	/// Seconds the turntable takes to turn by one place.
	/// </summary>
	public float TurnTime = 0.3f;

	private class HomeModel
	{
		public int CharacterID;
		public Transform Place;
		public int ModelInstanceID;
	}

	private List<HomeModel> homeModels = new List<HomeModel>();

	/// <summary>
	/// Index in homeModels of the character in front.
	/// </summary>
	private int frontIndex = 0;

	private float currentAngle = 0f;
	private float targetAngle = 0f;

	/// <summary>
	/// True while the home screen shows the models: swipes and taps are ignored otherwise.
	/// </summary>
	private bool isShown = false;

	private float PlaceAngle
	{
		get { return homeModels.Count > 0 ? 360f / homeModels.Count : 0f; }
	}

	private MainSceneModelLoader ModelLoader
	{
		get
		{
			MainSceneAccessoryController accessory = SimpleSingleton<MainSceneAccessoryController>.GetInstance;
			return accessory != null ? accessory.ModelLoader : null;
		}
	}

	#region MonoBehaviour

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
		if (ModelRoot == null || Mathf.Approximately(currentAngle, targetAngle))
		{
			return;
		}

		float speed = TurnTime > 0f ? PlaceAngle / TurnTime : float.MaxValue;
		currentAngle = Mathf.MoveTowardsAngle(currentAngle, targetAngle, speed * Time.deltaTime);
		ModelRoot.localRotation = Quaternion.Euler(0f, currentAngle, 0f);
	}

	#endregion

	/// <summary>
	/// Shows the models of the current deck. The models already loaded are kept, and the character
	/// in front with them, as long as the deck holds the same characters; otherwise they are
	/// replaced and the deck's first character is put in front.
	/// </summary>
	public void LoadModels()
	{
		List<int> characterIDs = GetDeckCharacterIDs();

		bool sameCharacters = characterIDs.Count == homeModels.Count;
		for (int i = 0; sameCharacters && i < characterIDs.Count; i++)
		{
			sameCharacters = characterIDs[i] == homeModels[i].CharacterID;
		}

		if (!sameCharacters)
		{
			UnloadModels();

			MainSceneModelLoader loader = ModelLoader;
			for (int i = 0; i < characterIDs.Count; i++)
			{
				var character = MonoSingleton<WebModelData>.GetInstance.MasterData.Characters.GetCharacterForCharacterID(characterIDs[i]);

				var homeModel = new HomeModel();
				homeModel.CharacterID = characterIDs[i];
				homeModel.Place = new GameObject("HomeModel_" + characterIDs[i]).transform;
				homeModel.Place.SetParent(ModelRoot, false);
				homeModel.ModelInstanceID = (loader != null && character != null) ? loader.LoadModel(homeModel.Place, character.default_model_id) : -1;
				homeModels.Add(homeModel);
			}

			// Each place looks out from the centre, the first one towards the front.
			for (int i = 0; i < homeModels.Count; i++)
			{
				Quaternion placeRotation = Quaternion.Euler(0f, i * PlaceAngle, 0f);
				homeModels[i].Place.localPosition = placeRotation * (Vector3.back * Radius);
				homeModels[i].Place.localRotation = placeRotation;
			}

			frontIndex = 0;
			TurnToFront(true);
		}

		SetActiveModels(true);
	}

	/// <summary>
	/// The home screen is about to be left: the models are hidden, and kept for the way back.
	/// </summary>
	public void OnPrepareDeactivate()
	{
		SetActiveModels(false);
	}

	public void SetActiveModels(bool active)
	{
		isShown = active;

		MainSceneModelLoader loader = ModelLoader;
		if (loader == null)
		{
			return;
		}
		for (int i = 0; i < homeModels.Count; i++)
		{
			loader.SetModelVisible(homeModels[i].ModelInstanceID, active);
		}
	}

	/// <summary>
	/// Turns the table by one place: true brings the previous character of the deck to the front,
	/// false the next one.
	/// </summary>
	public void Move(bool toPrevious)
	{
		if (!isShown || homeModels.Count < 2)
		{
			return;
		}

		frontIndex = (frontIndex + (toPrevious ? -1 : 1) + homeModels.Count) % homeModels.Count;
		TurnToFront(false);
	}

	/// <summary>
	/// Turns the tapped model (a model loaded here, or any object under one) to the front and plays
	/// one of its character's home voice lines.
	/// </summary>
	public void ChangeLeader(GameObject model)
	{
		if (!isShown || model == null)
		{
			return;
		}

		int index = homeModels.FindIndex(x => x.Place != null && model.transform.IsChildOf(x.Place));
		if (index < 0)
		{
			return;
		}

		if (index != frontIndex)
		{
			frontIndex = index;
			TurnToFront(false);
		}

		UISoundHelper.HomeVoicePlay(homeModels[index].CharacterID, -1);
	}

	/// <summary>
	/// The character ids of the current deck's cards, in the deck's order; slots without an owned
	/// card are left out.
	/// </summary>
	private List<int> GetDeckCharacterIDs()
	{
		var characterIDs = new List<int>();

		Models.UserDeck deck = MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck;
		if (deck == null)
		{
			return characterIDs;
		}
		for (int i = 0; i < deck.DeckCharacters.Count; i++)
		{
			Models.UserCard card = deck.DeckCharacters[i] != null ? deck.DeckCharacters[i].MainCard : null;
			if (card != null && card.Card != null)
			{
				characterIDs.Add(card.Card.character_id);
			}
		}
		return characterIDs;
	}

	private void TurnToFront(bool immediately)
	{
		// The table turns the other way round from the places, by the shorter side.
		targetAngle = -frontIndex * PlaceAngle;
		if (immediately)
		{
			currentAngle = targetAngle;
			if (ModelRoot != null)
			{
				ModelRoot.localRotation = Quaternion.Euler(0f, currentAngle, 0f);
			}
		}
	}

	private void UnloadModels()
	{
		MainSceneModelLoader loader = ModelLoader;
		for (int i = 0; i < homeModels.Count; i++)
		{
			if (loader != null)
			{
				loader.UnloadModel(homeModels[i].ModelInstanceID);
			}
			if (homeModels[i].Place != null)
			{
				Destroy(homeModels[i].Place.gameObject);
			}
		}
		homeModels.Clear();
	}
}
