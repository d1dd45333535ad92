using UnityEngine;

public class UIActionDragInfo
{
	public UIAction uiAction;
	public Vector3 dragStartPos;		// screen pixels
	public Vector3 dragPos;				// screen pixels
}

// Turns NGUI's touch events on its object into calls of the handlers named here, on its panel.
public class UIAction : MonoBehaviour
{
	public const float HOLD_TIME = 0.5f;

	// Handler names on the panel; an empty name sends nothing.
	public string _OnClick;
	public string _OnHold;
	public string _OnHoldOut;
	public string _OnDrag;
	public string _OnDragEnd;

	private UIBasePanel _parentBase;
	private bool _isPressed;
	private bool _isHold;
	private bool _isDrag;
	private float _pressTime;
	private UIActionDragInfo _dragInfo = new UIActionDragInfo();

	//---------------------------
	// For objects made at run time; others find the panel above them.
	public void SetParentBase( UIBasePanel parentBase )
	{
		_parentBase = parentBase;
	}
	//---------------------------
	private void OnPress( bool isPressed )
	{
		_isPressed = isPressed;
		if( isPressed )
		{
			_isHold = false;
			_isDrag = false;
			_pressTime = Time.unscaledTime;
			_dragInfo.uiAction = this;
			_dragInfo.dragStartPos = UICamera.lastTouchPosition;
		}
		else if( _isHold )
		{
			send( _OnHoldOut, this );
		}
	}
	//---------------------------
	// Pressed long enough without a drag is a hold.
	private void Update()
	{
		if( _isPressed && !_isHold && !_isDrag && HOLD_TIME <= Time.unscaledTime - _pressTime )
		{
			_isHold = true;
			send( _OnHold, this );
		}
	}
	//---------------------------
	private void OnClick()
	{
		if( !_isHold && !_isDrag )
		{
			send( _OnClick, this );
		}
	}
	//---------------------------
	private void OnDrag()
	{
		_isDrag = true;
		_dragInfo.dragPos = UICamera.lastTouchPosition;
		send( _OnDrag, _dragInfo );
	}
	//---------------------------
	private void OnDragEnd()
	{
		_dragInfo.dragPos = UICamera.lastTouchPosition;
		send( _OnDragEnd, _dragInfo );
	}
	//---------------------------
	private void send( string handlerName, object arg )
	{
		if( string.IsNullOrEmpty( handlerName ) )
		{
			return;
		}
		for( Transform parent = transform; null == _parentBase; parent = parent.parent )
		{
			_parentBase = parent.GetComponent<UIBasePanel>();
		}
		_parentBase.gameObject.SendMessage( handlerName, arg );
	}
}
