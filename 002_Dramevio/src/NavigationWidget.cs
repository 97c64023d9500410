/*
 * Top-level navigation widget that builds room and area buttons from the NavRoomsBehaviour
 * components in the scene and tracks which room and area are selected. Show packs every icon
 * texture into one runtime atlas and has suiteVc create a room for each configured room and an
 * area for each configured area. It then starts the orbit widget's Init coroutine. The Show and
 * Hide methods for rooms, areas and orbit switch the panels and attach or detach the click
 * handlers. Those handlers update currentRoom and currentArea before raising the clicks again.
 * Awake publishes the instance through INSTANCE, which room controllers rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.EventSystems;
using Dramevio.Common.Resources;
using Dramevio.GameEntity.Variables;
using Dramevio.UI;
using UnityEngine;

public class NavigationWidget : Widget
{
	private const string _ATLAS_NAME = "Dynamic Navigation Atlas";

	public static NavigationWidget INSTANCE;

	#region EVENTS

	public event EventHandler<OrbitEventArgs> OnRoomBtnClick;
	public event EventHandler<OrbitEventArgs> OnAreaBtnClick;
	public event EventHandler<OrbitEventArgs> OnOrbitStateChange;

	#endregion

	#region FIELDS

	public GameObject areasRoot;
	public string currentArea;

	public string currentRoom;

	public NavOrbitWidget orbitWidget;
	public GameObject roomRoot;
	public NavViewController suiteVc;
	private OrbitState _currentOrbit;
	private RoomNavigationService.NavRoomsBehaviour[] _navigationRooms;

	#endregion

	#region PROPERTIES

	public RoomNavigationService.NavRoomsBehaviour[] NavigationRooms
	{
		// Searches the scene once and caches the result, so behaviours added after the first
		// access are not seen.
		get { return _navigationRooms ?? (_navigationRooms = FindObjectsOfType<RoomNavigationService.NavRoomsBehaviour>()); }
	}

	public OrbitState CurrentOrbit
	{
		get { return _currentOrbit; }
		set
		{
			if (value != _currentOrbit)
			{
				_currentOrbit = value;
				// Fires only on a real change, carrying the current room and area with the new
				// orbit.
				if (OnOrbitStateChange != null) OnOrbitStateChange(this, new OrbitEventArgs(currentRoom, currentArea, _currentOrbit));
			}
		}
	}
	#endregion

	private void Awake()
	{
		INSTANCE = this;
	}

	#region PUBLIC METHODS

	public override void Show()
	{
		List<Texture2DResourceVar> allResourceVars = new List<Texture2DResourceVar>();

		var dependencyList = new List<string>();
		dependencyList = GetDependencies();

		allResourceVars.AddRange(dependencyList.Select(item => new Texture2DResourceVar(item)));

		// Keeps only resources whose texture is present, since Unity objects test false when
		// missing or destroyed.
		var textureArr =
			(from texVar in
				(from texVar in allResourceVars where texVar.Texture select texVar).ToList()
			 select texVar.Texture).ToArray();

		// With no textures, no atlas is made and no rooms are created, but the orbit widget is
		// still initialised.
		if (textureArr.Length > 0)
		{
			var atlas = NGUIAtlasUtils.CreateAtlas(_ATLAS_NAME);
			NGUIAtlasUtils.SetupAtlas(_ATLAS_NAME, atlas, textureArr, null);

			var vcArr = NavigationRooms;

			foreach (var navRoomsBehaviour in vcArr)
				foreach (var roomBehaviour in navRoomsBehaviour.Rooms)
				{
					//Create Room
					var roomIcon = GetResourceTextureName(roomBehaviour.roomIcon);
					NavRoomViewController roomVc = suiteVc.AddRoom(roomBehaviour.roomKey, atlas, roomIcon);
					foreach (var areaBehaviour in roomBehaviour.areas)
					{
						var areaIcon = GetResourceTextureName(areaBehaviour.areaIcon);
						roomVc.AddArea(areaBehaviour.areaKey, atlas, areaIcon);
					}
				}

			suiteVc.currActiveRoom.Atlas = atlas;
		}
		
		StartCoroutine(orbitWidget.Init());
	}


	public List<string> GetDependencies()
	{
		var dependencyList = new List<string>();
		foreach (var item in NavigationRooms)
		{
			foreach (var room in item.Rooms)
			{
				// Keeps each icon key once, in first-seen order: a room icon a with areas using b
				// and a yields [a, b].
				if (!dependencyList.Contains(room.roomIcon))
				{
					dependencyList.Add(room.roomIcon);
				}
				foreach (var area in room.areas)
				{
					if (!dependencyList.Contains(area.areaIcon))
					{
						dependencyList.Add(area.areaIcon);
					}
				}
			}
		}

		return dependencyList;
	}

	private string GetResourceTextureName(string key)
	{
		var name = string.Empty;
		var texture = ResourceManager.Instance.GetResourceValue(key) as Texture2D;
		// Returns an empty name when the resource is missing or is not a Texture2D.
		if (null != texture)
		{
			name = texture.name;
		}
		return name;
	}

	private void RoomBtn_OnClick(object sender, OrbitEventArgs e)
	{
		var newRoom = e.RoomKey;
		// Clicking the selected room again deselects it, unless the suite is in AreasDisabledMode,
		// where the click is swallowed without raising OnRoomBtnClick.
		if (currentRoom == newRoom)
		{
			if (suiteVc.AreasDisabledMode)
			{
				return;
			}
			HideCurrentRoom();
		}
		else
		{
			if (!string.IsNullOrEmpty(currentRoom))
				HideCurrentRoom();

			suiteVc.SetRoomActive(newRoom, true);
			currentRoom = newRoom;
		}

		if (OnRoomBtnClick != null) OnRoomBtnClick(sender, e);
	}

	public void HideCurrentRoom()
	{
		// Runs before currentRoom is cleared, because HideCurrentArea looks the room up by
		// currentRoom.
		HideCurrentArea();
		if (!string.IsNullOrEmpty(currentRoom))
		{
			suiteVc.SetRoomActive(currentRoom, false);
			currentRoom = string.Empty;
		}
	}

	public void HideCurrentArea()
	{
		if (!string.IsNullOrEmpty(currentArea))
		{
			suiteVc.GetRoom(currentRoom).SetAreaActive(currentArea, false);
			currentArea = string.Empty;
		}
	}

	private void AreaBtn_OnClick(object sender, OrbitEventArgs e)
	{
		var newArea = e.AreaKey;
		if (currentArea == newArea)
		{
		}
		else
		{
			if (!string.IsNullOrEmpty(currentArea))
				HideCurrentArea();

			// Needs a selected room, since the area is looked up inside currentRoom.
			suiteVc.GetRoom(currentRoom).SetAreaActive(newArea, true);
			currentArea = newArea;
		}

		if (OnAreaBtnClick != null) OnAreaBtnClick(sender, e);
	}

	private void OrbitState_OnChange(object obj, OrbitEventArgs e)
	{
		CurrentOrbit = e.orbitState;
	}

	public override void Hide()
	{
		HideOrbit();
		HideAreas();
		HideRooms();
	}

	public void ShowOrbit()
	{
		orbitWidget.Show();
		// Each Show method adds its handler and the matching Hide removes it, so calls should stay
		// paired or each click is handled twice.
		orbitWidget.OnOrbitStateChange += OrbitState_OnChange;
	}

	public void HideOrbit()
	{
		orbitWidget.OnOrbitStateChange -= OrbitState_OnChange;
		orbitWidget.Hide();
	}

	public void ShowRooms()
	{
		NGUITools.SetActive(roomRoot, true);
		suiteVc.OnRoomBtnClick += RoomBtn_OnClick;
	}

	public void HideRooms()
	{
		suiteVc.OnRoomBtnClick -= RoomBtn_OnClick;
		NGUITools.SetActive(roomRoot, false);
	}

	public void ShowAreas()
	{
		areasRoot.SetActive(true);
		suiteVc.OnAreaBtnClick += AreaBtn_OnClick;
	}

	public void HideAreas()
	{
		suiteVc.OnAreaBtnClick -= AreaBtn_OnClick;
		areasRoot.SetActive(false);
	}

	public Transform GetRoomTransform(string roomKey)
	{
		return suiteVc.GetRoomTransform(roomKey);
	}

	public Transform GetAreaTransform(string roomKey, string areaKey)
	{
		return suiteVc.GetAreaTransform(roomKey, areaKey);
	}

	public Transform GetOrbitTransform(OrbitState orbit)
	{
		return orbitWidget.GetOrbitTransform(orbit);
	}

	#endregion
}
