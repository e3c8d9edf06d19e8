// Futile's nodes (part of the Futile replacement, see Futile.cs): FNode, FContainer, FStage,
// FSprite and FButton. A node takes touches and update callbacks only while it is on the stage.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FNode
{
	/// <summary>
	/// These are plain fields in this stub, whereas in Futile x, y, the scales, alpha and isVisible
	/// are properties whose setters mark the node to be redrawn.
	/// </summary>
	public float x;
	public float y;
	public float scaleX = 1;
	public float scaleY = 1;
	public float alpha = 1;
	public bool isVisible = true;
	public object data;
	public FContainer container;
	protected bool _isOnStage;
	private int _depth;
	private Action _updateHandler;
	private bool _isSingleTouchEnabled;

	public float scale {
		get { return scaleX; }
		set { scaleX = scaleY = value; }
	}

	/// <summary>
	/// The draw depth from the last redraw: what is drawn later is touched first.
	/// </summary>
	public int touchPriority {
		get { return _depth; }
	}

	public void SetPosition (Vector2 position)
	{
		x = position.x;
		y = position.y;
	}

	public Vector2 GetPosition ()
	{
		return new Vector2 (x, y);
	}

	public void RemoveFromContainer ()
	{
		if (container != null)
			container.RemoveChild (this);
	}

	public void MoveToFront ()
	{
		if (container != null)
			container.AddChild (this);
	}

	public virtual void HandleAddedToStage ()
	{
		_isOnStage = true;
		if (_updateHandler != null)
			Futile.updateListeners.Add (_updateHandler);
		if (_isSingleTouchEnabled)
			Futile.touchManager.AddSingleTouchTarget ((FSingleTouchableInterface)this);
	}

	public virtual void HandleRemovedFromStage ()
	{
		_isOnStage = false;
		Futile.updateListeners.Remove (_updateHandler);
		Futile.touchManager.RemoveSingleTouchTarget (this as FSingleTouchableInterface);
	}

	/// <summary>
	/// Only the depth is set here, whereas Futile's redraw also works out each node's matrix and
	/// alpha and draws it; nothing is drawn in this stub.
	/// </summary>
	public virtual void Redraw (bool shouldForceDirty, bool shouldUpdateDepth)
	{
		if (shouldUpdateDepth)
			_depth = Futile.stage.nextNodeDepth++;
	}

	public void ListenForUpdate (Action updateHandler)
	{
		RemoveListenForUpdate ();
		_updateHandler = updateHandler;
		if (_isOnStage)
			Futile.updateListeners.Add (updateHandler);
	}

	public void RemoveListenForUpdate ()
	{
		Futile.updateListeners.Remove (_updateHandler);
		_updateHandler = null;
	}

	public void EnableSingleTouch ()
	{
		_isSingleTouchEnabled = true;
		if (_isOnStage)
			Futile.touchManager.AddSingleTouchTarget ((FSingleTouchableInterface)this);
	}

	public void DisableSingleTouch ()
	{
		_isSingleTouchEnabled = false;
		Futile.touchManager.RemoveSingleTouchTarget (this as FSingleTouchableInterface);
	}
}

public class FContainer : FNode
{
	private List<FNode> _childNodes = new List<FNode> ();

	/// <summary>
	/// Adds the node on top; a node already here is moved to the top.
	/// </summary>
	public void AddChild (FNode node)
	{
		if (node.container == this) {
			_childNodes.Remove (node);
			_childNodes.Add (node);
			return;
		}
		node.RemoveFromContainer ();
		_childNodes.Add (node);
		node.container = this;
		if (_isOnStage)
			node.HandleAddedToStage ();
	}

	public void RemoveChild (FNode node)
	{
		if (node.container != this)
			return;
		node.container = null;
		_childNodes.Remove (node);
		if (_isOnStage)
			node.HandleRemovedFromStage ();
	}

	public int GetChildCount ()
	{
		return _childNodes.Count;
	}

	public FNode GetChildAt (int childIndex)
	{
		return _childNodes [childIndex];
	}

	public override void HandleAddedToStage ()
	{
		base.HandleAddedToStage ();
		foreach (FNode node in _childNodes.ToArray ())
			node.HandleAddedToStage ();
	}

	public override void HandleRemovedFromStage ()
	{
		base.HandleRemovedFromStage ();
		foreach (FNode node in _childNodes.ToArray ())
			node.HandleRemovedFromStage ();
	}

	public override void Redraw (bool shouldForceDirty, bool shouldUpdateDepth)
	{
		base.Redraw (shouldForceDirty, shouldUpdateDepth);
		foreach (FNode node in _childNodes.ToArray ())
			node.Redraw (shouldForceDirty, shouldUpdateDepth);
	}
}

public class FStage : FContainer
{
	internal int nextNodeDepth;

	public FStage ()
	{
		_isOnStage = true;
	}

	public override void Redraw (bool shouldForceDirty, bool shouldUpdateDepth)
	{
		nextNodeDepth = 0;
		base.Redraw (shouldForceDirty, shouldUpdateDepth);
	}
}

public class FSprite : FNode
{
	public FAtlasElement element;
	/// <summary>
	/// Nothing here reads anchorX, unlike Futile, where the anchor shifts where the image sits
	/// around x and y.
	/// </summary>
	public float anchorX = 0.5f;
	public Color color = Color.white;

	public FSprite (string elementName)
	{
		SetElementByName (elementName);
	}

	public void SetElementByName (string elementName)
	{
		element = Futile.atlasManager.GetElementWithName (elementName);
	}

	public float width {
		get { return element.sourceSize.x * scaleX; }
	}

	public float height {
		get { return element.sourceSize.y * scaleY; }
	}
}

/// <summary>
/// A sprite that shows its down element while pressed and raises SignalRelease when a touch that
/// began on it ends on it.
/// </summary>
public class FButton : FContainer, FSingleTouchableInterface
{
	public FSprite sprite;
	public event Action<FButton> SignalRelease;
	private string _upElementName;
	private string _downElementName;

	public FButton (string upElementName, string downElementName = null, string overElementName = null)
	{
		sprite = new FSprite (upElementName);
		AddChild (sprite);
		SetElements (upElementName, downElementName ?? upElementName, overElementName);
		EnableSingleTouch ();
	}

	/// <summary>
	/// overElementName is dropped here, whereas Futile's button shows the over element while the
	/// mouse hovers on it.
	/// </summary>
	public void SetElements (string upElementName, string downElementName, string overElementName)
	{
		_upElementName = upElementName;
		_downElementName = downElementName;
		sprite.SetElementByName (upElementName);
	}

	public bool HandleSingleTouchBegan (FTouch touch)
	{
		if (!IsTouchInside (touch))
			return false;
		sprite.SetElementByName (_downElementName);
		return true;
	}

	public void HandleSingleTouchMoved (FTouch touch)
	{
	}

	public void HandleSingleTouchEnded (FTouch touch)
	{
		sprite.SetElementByName (_upElementName);
		if (IsTouchInside (touch) && SignalRelease != null)
			SignalRelease (this);
	}

	public void HandleSingleTouchCanceled (FTouch touch)
	{
	}

	/// <summary>
	/// Maps the sprite's bounds up to the stage; an invisible node, or a scale of 0 anywhere on the
	/// way, leaves nothing to touch.
	/// </summary>
	private bool IsTouchInside (FTouch touch)
	{
		Vector2 min = new Vector2 (-sprite.width / 2, -sprite.height / 2);
		Vector2 max = new Vector2 (sprite.width / 2, sprite.height / 2);
		for (FNode node = this; node != null; node = node.container) {
			if (!node.isVisible)
				return false;
			min = new Vector2 (min.x * node.scaleX + node.x, min.y * node.scaleY + node.y);
			max = new Vector2 (max.x * node.scaleX + node.x, max.y * node.scaleY + node.y);
		}
		return min.x < touch.position.x && touch.position.x < max.x && min.y < touch.position.y && touch.position.y < max.y;
	}
}
