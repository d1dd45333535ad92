/*
 * A base for the game tests: each instance writes a save into its own temporary folder, starts
 * GameHost on it and runs one frame, and Dispose destroys the host and deletes the folder. The
 * helpers find objects by path under a component and read their label, sprite or active state, or
 * tap them.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

// Each test starts the game through GameHost on a save that it writes, and tears the scene down after.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// The tests rely on these values. Gold is 9000. The account level of 5 equals BackLevel 5.
	/// Unit 105 is exploring. AcquireNewGearList holds 8.
	/// </summary>
	public const string SAVE = @"{ ""Gold"": 9000, ""Lua"": 200, ""Stamina"": 20, ""AccountLevel"": 5,
		""EssenceFire"": 12, ""EssenceWater"": 8, ""EssenceWood"": 5, ""EssenceMetal"": 3, ""EssenceEarth"": 7,
		""AcquireNewUnit"": true, ""AcquireNewGear"": true, ""AcquireNewGearList"": [ 8 ], ""ItemList"": [ { ""ID"": 1, ""Count"": 2 } ],
		""UnitList"": [ { ""DataID"": 101, ""Level"": 3, ""GearList"": [ { ""DataID"": 1, ""EnchantCount"": 2 }, { ""DataID"": 4, ""EnchantCount"": 5 },
			{ ""DataID"": 6, ""EnchantCount"": 5 }, { ""DataID"": 8, ""EnchantCount"": 5 } ] },
			{ ""DataID"": 102, ""Level"": 2, ""GearList"": [ { ""DataID"": 8, ""EnchantCount"": 1 } ] }, { ""DataID"": 103, ""Level"": 4 },
			{ ""DataID"": 104 }, { ""DataID"": 105, ""Level"": 2 }, { ""DataID"": 106 }, { ""DataID"": 107, ""Level"": 5 } ],
		""Formation"": { ""UnitList"": [ 101, 102, 103, 0 ], ""FrontLevel"": 2, ""BackLevel"": 5 },
		""CardBook"": { ""HasNew"": true }, ""ExploreRuinStageInfoList"": [ { ""unitDataID"": 105 } ] }";

	protected GameHost _host;
	/// <summary>
	/// A new GUID per instance keeps each test's save apart from every other test's.
	/// </summary>
	private string _saveFolder = Path.Combine( Path.GetTempPath(), "game-test-" + Guid.NewGuid() );

	/// <summary>
	/// World.Inst is shared static state, which is why tests run one at a time rather than in
	/// parallel.
	/// </summary>
	protected User user { get { return World.Inst.GetUser(); } }
	protected UIManager uiManager { get { return SBehaviourSingleton<UIManager>.Inst; } }

	protected GameTest()
	{
		start( SAVE );
	}
	//---------------------------
	// null: no save file
	protected void start( string save )
	{
		// A restart destroys the running host before a new one is built.
		if( null != _host )
		{
			_host.Destroy();
		}
		// The folder is created first because File.Delete throws when the directory is missing.
		// Deleting a missing file inside an existing folder does not throw.
		Directory.CreateDirectory( _saveFolder );
		string path = Path.Combine( _saveFolder, World.SAVE_FILE_NAME );
		if( null == save )
		{
			File.Delete( path );
		}
		else
		{
			File.WriteAllText( path, save );
		}
		_host = new GameHost( _saveFolder );
		_host.Start();
		// The first frame runs with no time passing.
		_host.Frame( 0f );
	}
	//---------------------------
	public void Dispose()
	{
		_host.Destroy();
		Directory.Delete( _saveFolder, true );
	}
	//---------------------------
	protected GameObject find( Component from, string path )
	{
		return GameHost.Find( from, path );
	}
	//---------------------------
	protected void tap( Component from, string path )
	{
		_host.Tap( find( from, path ) );
	}
	//---------------------------
	protected string text( Component from, string path )
	{
		return find( from, path ).GetComponent<UILabel>().text;
	}
	//---------------------------
	protected string sprite( Component from, string path )
	{
		return find( from, path ).GetComponent<UISprite>().spriteName;
	}
	//---------------------------
	protected bool shown( Component from, string path )
	{
		return find( from, path ).activeInHierarchy;
	}
	//---------------------------
	protected T panel<T>() where T : UIBasePanel
	{
		// Inactive panels are included, so a panel that has been closed can still be inspected.
		// The call throws when no such panel exists.
		return uiManager.gameObject.GetComponentsInChildren<T>( true )[0];
	}
}
