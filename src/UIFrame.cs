using System;
using System.Collections.Generic;
using UnityEngine;

public class SSingleton<T> where T : class, new()
{
	private static T _inst;

	public static T Inst
	{
		get
		{
			if( null == _inst )
			{
				_inst = new T();
			}
			return _inst;
		}
	}
	//---------------------------
	// Drops the instance, so the next Inst makes a new one (a new scene).
	public static void Release()
	{
		_inst = null;
	}
}

// The one T in the scene, made when there is none.
public class SBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _inst;

	public static T Inst
	{
		get
		{
			if( null == _inst )
			{
				_inst = FindObjectOfType<T>();
			}
			if( null == _inst )
			{
				_inst = new GameObject( typeof(T).Name ).AddComponent<T>();
			}
			return _inst;
		}
	}
}

public enum UIEventCmd
{
	LoadFileFromCloudOk,
	AcquireUnit,
	AcquireCard,
	ChangeAchievement,
	CompleteAchievement,
	CompleteCardBook,
	FormationLevelup,
}

public class UIEvent
{
	public UIEventCmd cmd;

	public UIEvent( UIEventCmd cmd )
	{
		this.cmd = cmd;
	}
}

public class EventManager
{
	private List<Action<UIEvent>> _uiEventHandlerList = new List<Action<UIEvent>>();

	//---------------------------
	public void AddUIEventHandler( Action<UIEvent> handler )
	{
		_uiEventHandlerList.Add( handler );
	}
	//---------------------------
	// An equal delegate (same target and method) is removed.
	public void RemoveUIEventHandler( Action<UIEvent> handler )
	{
		_uiEventHandlerList.Remove( handler );
	}
	//---------------------------
	public void SendUIEvent( UIEvent uiEvent )
	{
		foreach( Action<UIEvent> handler in _uiEventHandlerList.ToArray() )
		{
			handler( uiEvent );
		}
	}
}

public class UIBasePanel : MonoBehaviour
{
	public virtual void Open()
	{
	}
	//---------------------------
	public virtual void Open( params object[] args )
	{
	}
	//---------------------------
	public virtual void Close()
	{
	}
	//---------------------------
	// false: the Back key closes the panel if UIManager opened it
	public virtual bool ProcessEscapeEvent()
	{
		return false;
	}
	//---------------------------
	public void OnClickCloseBtn()
	{
		Close();
		gameObject.SetActive( false );
	}
}

public enum eConfirmType
{
	Confirm,
}

// The message box of OpenUIConfirm.
public class UIConfirmPanel : UIBasePanel
{
	public UILabel _MessageLabel;

	//---------------------------
	public override void Open( params object[] args )
	{
		_MessageLabel.text = (string)args[1];
	}
}

// Opens the panels that stand under it in the scene.
public class UIManager : SBehaviourSingleton<UIManager>
{
	private List<UIBasePanel> _openPanelList = new List<UIBasePanel>();

	//---------------------------
	public T OpenPopUpPanel<T>() where T : UIBasePanel
	{
		T panel = showPanel<T>();
		panel.Open();
		return panel;
	}
	//---------------------------
	public T OpenEventPanel<T>( params object[] args ) where T : UIBasePanel
	{
		T panel = showPanel<T>();
		panel.Open( args );
		return panel;
	}
	//---------------------------
	public void OpenUIConfirm( eConfirmType confirmType, string textKey )
	{
		OpenEventPanel<UIConfirmPanel>( confirmType, textKey );
	}
	//---------------------------
	private T showPanel<T>() where T : UIBasePanel
	{
		T panel = gameObject.GetComponentsInChildren<T>( true )[0];
		panel.gameObject.SetActive( true );
		_openPanelList.Remove( panel );
		_openPanelList.Add( panel );
		return panel;
	}
	//---------------------------
	// The Back key goes to the last opened panel still shown, else to the main screen's panel,
	// which only UIMainPanel switches: Back never closes it.
	private void Update()
	{
		if( false == Input.GetKeyDown( KeyCode.Escape ) )
		{
			return;
		}
		_openPanelList.RemoveAll( ( panel ) => false == panel.gameObject.activeSelf );
		bool isMainPanel = 0 == _openPanelList.Count;
		UIBasePanel topPanel = false == isMainPanel ? _openPanelList[_openPanelList.Count - 1] : SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.GetCurPanel();
		if( null != topPanel && false == topPanel.ProcessEscapeEvent() && false == isMainPanel )
		{
			topPanel.OnClickCloseBtn();
		}
	}
}

public class GameSceneManager : SBehaviourSingleton<GameSceneManager>
{
	public UIMainPanel _UIMainPanel;

	//---------------------------
	// The game's start: data, the save, then the home screen.
	private void Start()
	{
		DataManager.Load();
		World.Inst.LoadFile();
		_UIMainPanel.ShowMainHomePanel();
		_UIMainPanel.UpdateUserInfo();
	}
}

// The main screen: the player's gold, Lua and stamina over the home or formation screen.
public class UIMainPanel : MonoBehaviour
{
	public UIMainHomePanel _UIMainHomePanel;
	public UIFormationPanel _UIFormationPanel;
	public UIMainGearPanel _UIMainGearPanel;
	public UILabel _GoldLabel;
	public UILabel _LuaLabel;
	public UILabel _StaminaLabel;

	private UIBasePanel _curPanel;

	//---------------------------
	public void ShowFormationPanel()
	{
		showPanel( _UIFormationPanel );
	}
	//---------------------------
	public void ShowMainHomePanel()
	{
		showPanel( _UIMainHomePanel );
	}
	//---------------------------
	public UIBasePanel GetCurPanel()
	{
		return _curPanel;
	}
	//---------------------------
	public void UpdateUserInfo()
	{
		User user = World.Inst.GetUser();
		_GoldLabel.text = user.Gold.ToString();
		_LuaLabel.text = user.Lua.ToString();
		_StaminaLabel.text = user.Stamina.ToString();

		if( _UIFormationPanel.gameObject.activeSelf )
		{
			_UIFormationPanel.UpdateContents();
		}
		if( _UIMainGearPanel.gameObject.activeSelf )
		{
			_UIMainGearPanel.UpdateContents();
		}
	}
	//---------------------------
	private void showPanel( UIBasePanel panel )
	{
		if( null != _curPanel )
		{
			_curPanel.OnClickCloseBtn();
		}
		_curPanel = panel;
		panel.gameObject.SetActive( true );
		panel.Open();
	}
}
