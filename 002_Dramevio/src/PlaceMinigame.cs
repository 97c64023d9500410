/*
 * Runs a placing exercise: right and wrong items become draggable, each place point gets a spawned
 * target marker, and dropped items stack on the nearest marker or return to where they started.
 * _draggableObjects holds one PlaceGameObjectData per item with its start position and current
 * point, while each PlacePoint keeps its stack in CurrentItems; PlaceItem and RemoveItem update
 * both sides. While an item is dragged, the nearest marker is enlarged. After each drop, the
 * complete button shows once enough items are placed. Clicking it scores each item, marks markers
 * right or wrong, unhooks dragging and stops after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Common.Tasks;
using Dramevio.Hospitality.Lessons;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Variables;
using Dramevio.GameEntity.Properties;
using System.Linq;

/// <summary>
/// Place ingredients to target GO.
/// </summary>
[Name("Place")]
[Category("Minigames/Basic")]
public class PlaceMinigame : Minigame
{
	[Serializable]
	public class PlacePoint
	{
		[Serializable]
		public class RightItemsCombination
		{
			public List<GameObjectSceneVar> RightItems = new List<GameObjectSceneVar>();
		}

		public GameObjectPointVar PointPosition = new GameObjectPointVar();
		public float PointScale = 1f;
		public List<RightItemsCombination> RightCombination = new List<RightItemsCombination>();

		GameObjectBehaviour _placeGameObjectBehaviour;
		List<GameObjectBehaviour> _currentItems = new List<GameObjectBehaviour>();

		[Newtonsoft.Json.JsonIgnore]
		public GameObjectBehaviour PlaceGameObjectBehaviour
		{
			get{ return _placeGameObjectBehaviour; }
			set{ _placeGameObjectBehaviour = value; }
		}

		[Newtonsoft.Json.JsonIgnore]
		public List<GameObjectBehaviour> CurrentItems
		{
			get{ return _currentItems; }
			set{ _currentItems = value; }
		}

		public void PlaceItem(PlaceGameObjectData itemData)
		{
			// Stacks the item on top by raising it by the summed drag collider heights of the
			// items already here; heights 0.1 and 0.05 put it 0.15 above the marker.
			float size = 0f;
			for (int i = 0; i < _currentItems.Count; i++)
			{
				var p = _currentItems[i].GetProperties<DragProperty>().FirstOrDefault();
				size += p.dragCollider.bounds.size.y;
			}
			itemData.Item.transform.position = _placeGameObjectBehaviour.transform.position + new Vector3(0f, size, 0f);
			itemData.CurrentPlacePoint = this;
			_currentItems.Add(itemData.Item);
		}

		public void RemoveItem(PlaceGameObjectData itemData)
		{
			// After removal, the remaining items are restacked from the marker up, with item i
			// resting on the summed heights of items 0..i-1, which closes the gap left by the
			// removed item.
			_currentItems.Remove(itemData.Item);
			itemData.CurrentPlacePoint = null;
			float size = 0f;
			for (int i = 0; i < _currentItems.Count; i++)
			{
				if (i > 0)
				{
					var p = _currentItems[i - 1].GetProperties<DragProperty>().FirstOrDefault();
					size += p.dragCollider.bounds.size.y;
				}
				_currentItems[i].transform.position = _placeGameObjectBehaviour.transform.position + new Vector3(0f, size, 0f);
			}
		}
	}

	[Serializable]
	public class PlaceGameObjectData
	{
		GameObjectBehaviour _item;
		bool _isRight;
		[NonSerialized]
		PlacePoint _currentPlacePoint;
		Vector3 _startPosition = Vector3.zero;

		[Newtonsoft.Json.JsonIgnore]
		public GameObjectBehaviour Item
		{
			get{ return _item; }
			set{ _item = value; }
		}

		[Newtonsoft.Json.JsonIgnore]
		public Vector3 StartPosition
		{
			get{ return _startPosition; }
			set{ _startPosition = value; }
		}

		[Newtonsoft.Json.JsonIgnore]
		public PlacePoint CurrentPlacePoint
		{
			get{ return _currentPlacePoint; }
			set{ _currentPlacePoint = value; }
		}

		[Newtonsoft.Json.JsonIgnore]
		public bool IsRight
		{
			get{ return _isRight; }
			set{ _isRight = value; }
		}

		public bool IsPlacedRight(List<PlacePoint> points)
		{
			// An unplaced wrong item counts as correct. Any other item is correct only when some
			// combination of some point lists it at index i and that point's stack holds it at the
			// same index, so an unplaced right item fails.
			if (!_isRight && _currentPlacePoint == null)
			{
				return true;
			}
			foreach (var p in points)
			{
				foreach (var v in p.RightCombination)
				{
					for (int i = 0; i < v.RightItems.Count; i++)
					{
						if (v.RightItems[i].GOBehaviour == _item &&
							i < p.CurrentItems.Count &&
							v.RightItems[i].GOBehaviour == p.CurrentItems[i])
						{
							return true;
						}
					}
				}
			}
			return false;
		}
	}

	public List<GameObjectSceneVar> WrongItems;
	public List<PlacePoint> Points;
	public List<SurfaceVar> DragBoundries;
	/// <summary>
	/// Default database key for the marker prefab spawned at each point.
	/// </summary>
	public GameObjectDatabaseVar TargetPrefab = new GameObjectDatabaseVar()
	{
		resourceKey = "place-object-target"
	};

	GameUIScene _gameUIScene;

	List<PlaceGameObjectData> _draggableObjects = new List<PlaceGameObjectData>();

	const float _FINISH_DELAY = 2f;
	const float _PLACE_PREFAB_SIZE = 0.17f;
	const float _PLACE_DRAG_SIZE_INCREASE = 1.2f;

	/// <summary>
	/// The point currently enlarged as drop target, or null; the drag and drag-end handlers share
	/// it so each enlargement is undone once.
	/// </summary>
	PlacePoint _currentDragClosestPlace;

	bool AnoughtItemsPlaced
	{
		get
		{
			int count = 0;
			foreach (var i in _draggableObjects)
			{
				if (i.CurrentPlacePoint != null)
				{
					count++;
				}
			}
			// Counts every placed item, right or wrong, against the number of right items; with 3
			// right items, placing 2 right and 1 wrong is enough.
			return (count >= _draggableObjects.Where(x => x.IsRight).Count());
		}
	}

	protected override void OnMinigameStart()
	{
		_gameUIScene = AppNavigationService.NavigationService.Instance.GetLoadedScene<GameUIScene>();
		foreach (var i in DragBoundries)
		{
			i.SurfaceProperty.enabled = true;
		}
		foreach (var v in Points)
		{
			foreach (var i in v.RightCombination)
			{
				// Right items are registered before WrongItems, and ActivateDraggableItems skips
				// items already registered, so an item listed in both stays right.
				ActivateDraggableItems(i.RightItems, true);
			}
			v.PlaceGameObjectBehaviour = TargetPrefab.Instantiate(v.PointPosition);
			// Multiplies the spawned marker's scale by PointScale; the highlight and resize code
			// later works from this scale.
			v.PlaceGameObjectBehaviour.transform.localScale *= v.PointScale;
		}
		ActivateDraggableItems(WrongItems, false);
	}

	protected override void OnMinigameStop()
	{
		foreach (var i in Points)
		{
			Destroy(i.PlaceGameObjectBehaviour.gameObject);
		}
	}

	void ActivateDraggableItems(List<GameObjectSceneVar> items, bool right)
	{
		foreach (var item in items)
		{

			if (_draggableObjects.Any(x => x.Item == item.GOBehaviour))
				continue;	// do not add dragging twice
			_draggableObjects.Add(new PlaceGameObjectData
			{
				Item = item.GOBehaviour, CurrentPlacePoint = null, StartPosition = item.GOBehaviour.transform.position, IsRight = right
			});
			var p = item.GOBehaviour.GetProperties<DragProperty>().FirstOrDefault();
			if (p != null)
			{
				p.OnDragStart += new EventHandler<DragProperty.DraggableEventArgs>(go_OnDragStart);
				p.OnDragEnd += new EventHandler<DragProperty.DraggableEventArgs>(go_OnDragEnd);
				p.OnDrag += new EventHandler<DragProperty.DraggableEventArgs>(go_OnDrag);
                p.useRotation = false;
				// Dragging uses the pick-up mode bounded by the DragBoundries surfaces that
				// OnMinigameStart enables.
				p.SetDragMode(DragProperty.DragModes.PickUpOutOfSurface, DragBoundries.Select(sVar => sVar.SurfaceProperty).ToList());

				p.enabled = true;
			}
			else
			{
				Debug.LogError(item.GOBehaviour.name + " does not contain drag property");
			}
		}
	}

	PlacePoint GetClosestPlace(PlaceGameObjectData itemData)
	{
		// Picks the marker nearest the item, but returns null, sending the item home, when its
		// start position is nearer than every marker; with no points it also returns null.
		PlacePoint target = null;
		float distance = float.MaxValue;
		float tempDist = float.MaxValue;
		foreach (var p in Points)
		{
			tempDist = Vector3.Distance(p.PlaceGameObjectBehaviour.transform.position, itemData.Item.transform.position);
			if (tempDist < distance)
			{
				distance = tempDist;
				target = p;
			}
		}
		tempDist = Vector3.Distance(itemData.StartPosition, itemData.Item.transform.position);
		if (tempDist < distance)
		{
			target = null;
		}
		return target;
	}

	void go_OnDragStart(System.Object sender, DragProperty.DraggableEventArgs e)
	{
		PlaceGameObjectData itemData = null;
		foreach (var i in _draggableObjects)
		{
			if (i.Item == e.property.goBehaviour)
			{
				itemData = i;
				break;
			}
		}

		// Picking up an item that sits on a point takes it off that stack and restacks the items
		// left there.
		if (itemData.CurrentPlacePoint != null)
		{
			itemData.CurrentPlacePoint.RemoveItem(itemData);
		}
	}

	void go_OnDrag(System.Object sender, DragProperty.DraggableEventArgs e)
	{
		PlaceGameObjectData itemData = null;
		foreach (var i in _draggableObjects)
		{
			if (i.Item == e.property.goBehaviour)
			{
				itemData = i;
				break;
			}
		}
		PlacePoint closest = GetClosestPlace(itemData);
		// The highlight moves only when the nearest point changes. The old marker is divided and
		// the new one multiplied by 1.2, which undoes each enlargement.
		if (closest != _currentDragClosestPlace)
		{
			if (_currentDragClosestPlace != null)
			{
				_currentDragClosestPlace.PlaceGameObjectBehaviour.transform.localScale /= _PLACE_DRAG_SIZE_INCREASE;
			}
			if (closest != null)
			{
				closest.PlaceGameObjectBehaviour.transform.localScale *= _PLACE_DRAG_SIZE_INCREASE;
			}
			_currentDragClosestPlace = closest;
		}
	}

	void go_OnDragEnd(System.Object sender, DragProperty.DraggableEventArgs e)
	{
		PlaceGameObjectData itemData = null;
		foreach (var i in _draggableObjects)
		{
			if (i.Item == e.property.goBehaviour)
			{
				itemData = i;
				break;
			}
		}
		// The highlight is undone before the drop so no marker stays enlarged, since
		// CompleteBtnClick resizes from the marker's current x scale.
		if (_currentDragClosestPlace != null)
		{
			_currentDragClosestPlace.PlaceGameObjectBehaviour.transform.localScale /= _PLACE_DRAG_SIZE_INCREASE;
			_currentDragClosestPlace = null;
		}
		PlacePoint closest = GetClosestPlace(itemData);
		if (closest == null)
		{
			itemData.Item.transform.position = itemData.StartPosition;
		}else{
			closest.PlaceItem(itemData);
		}
		if (AnoughtItemsPlaced)
		{
			_gameUIScene.completeButtonWidget.Show(CompleteBtnClick);
		}else{
			_gameUIScene.completeButtonWidget.Hide();
		}
	}

	void CompleteBtnClick()
	{
		// Each item is worth an equal share: maxScore 100 with 3 items gives 33.33 each, so two
		// correct items give 66.67, truncated to Score 66.
		float amount = (float) maxScore / (float) _draggableObjects.Count;
		float userScore = 0f;

		List<GameObjectBehaviour> goListMarkedAsWrong = new List<GameObjectBehaviour>();
		foreach (var i in _draggableObjects)
		{
			if (i.IsPlacedRight(Points))
			{
				if (i.CurrentPlacePoint != null)
				{
					// A marker already set to wrong by an earlier item keeps that state, though a
					// later wrong item can still overwrite an earlier right state.
					if (!goListMarkedAsWrong.Contains(i.CurrentPlacePoint.PlaceGameObjectBehaviour))
					{
						i.CurrentPlacePoint.PlaceGameObjectBehaviour.transform.localScale = Vector3.one * GetPlaceScale(i.Item, i.CurrentPlacePoint.PlaceGameObjectBehaviour.transform.localScale.x);
						i.CurrentPlacePoint.PlaceGameObjectBehaviour.SetState("right");
					}
				}
				userScore += amount;
			}else{
				if (i.CurrentPlacePoint != null)
				{
					i.CurrentPlacePoint.PlaceGameObjectBehaviour.transform.localScale = Vector3.one * GetPlaceScale(i.Item, i.CurrentPlacePoint.PlaceGameObjectBehaviour.transform.localScale.x);
					i.CurrentPlacePoint.PlaceGameObjectBehaviour.SetState("wrong");
					goListMarkedAsWrong.Add(i.CurrentPlacePoint.PlaceGameObjectBehaviour);
				}
			}
			// Every item, right or wrong, is unhooked and disabled, so nothing can be dragged
			// during the finish delay.
			var p = i.Item.GetProperties<DragProperty>().FirstOrDefault();
			p.OnDragStart -= new EventHandler<DragProperty.DraggableEventArgs>(go_OnDragStart);
			p.OnDrag -= new EventHandler<DragProperty.DraggableEventArgs>(go_OnDrag);
			p.OnDragEnd -= new EventHandler<DragProperty.DraggableEventArgs>(go_OnDragEnd);

			p.enabled = false;
		}
		foreach (var i in DragBoundries)
		{
			i.SurfaceProperty.enabled = false;
		}

		Score = (int) userScore;

		CoroutinesManager.Async(CFinishDelay());
	}

	IEnumerator CFinishDelay()
	{
		yield return new WaitForSeconds(_FINISH_DELAY);
		Stop();
	}

	public override void OnDebugFinishRight()
	{
		foreach (var p in Points)
		{
			// reset right
			foreach (var d in _draggableObjects)
			{
				p.RemoveItem(d);
				d.Item.transform.position = d.StartPosition;
			}
		}

		// place right
		foreach (var d in _draggableObjects)
		{
			// Wrong items pass this check now that they are unplaced, so only right items get
			// placed. A right item goes on a point whose stack is shorter than its listed index
			// plus one, landing on top of that stack, and the break ends only the innermost loop.
			if (!d.IsPlacedRight(Points))
			{
				foreach (var point in Points)
				{
					foreach (var variants in point.RightCombination)
					{
						for (int i = 0; i < variants.RightItems.Count; i++)
						{
							if (variants.RightItems[i].GOBehaviour == d.Item)
							{
								if (i > point.CurrentItems.Count - 1)
								{
									if (d.CurrentPlacePoint != null)
									{
										d.CurrentPlacePoint.RemoveItem(d);
									}
									point.PlaceItem(d);
									break;
								}
							}
						}
					}
				}
			}
		}

		// Scores through the normal path, then hides the button that earlier drops may have shown.
		CompleteBtnClick();
		_gameUIScene.completeButtonWidget.Hide();
	}

	public override void OnDebugFinishWrong()
	{
		// Uses the same right placement as the right-finish debug action.
		OnDebugFinishRight();
	}

	float GetPlaceScale(GameObjectBehaviour go, float startingScale)
	{
		// Merges the bounds of child renderers except those on particle systems, starting from the
		// first renderer's bounds.
		var mrs = go.GetComponentsInChildren<Renderer>();
		Bounds b = mrs.Length > 0 ? mrs[0].bounds : new Bounds();
		foreach (var mr in mrs)
		{
			if (mr.GetComponent<ParticleSystem>() == null)
			{
				b.Encapsulate(mr.bounds);
			}
		}
		var s = b.size;
		float h = Mathf.Max(s.x, s.z);
		float w = Mathf.Min(s.x, s.z);
		// The diagonal of the horizontal footprint divided by 0.17 gives the marker scale, never
		// below its current scale; a 0.3 by 0.4 footprint gives 0.5 / 0.17, about 2.94.
		float p = Mathf.Sqrt(Mathf.Pow(h, 2) + Mathf.Pow(w, 2));
		if (p / _PLACE_PREFAB_SIZE < startingScale)
		{
			return startingScale;
		}
		return p / _PLACE_PREFAB_SIZE;
	}
}
