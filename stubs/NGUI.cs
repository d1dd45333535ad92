// Stand-in for the NGUI widgets the panels use: each holds what the widget would draw; nothing is rendered.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIScrollBar : MonoBehaviour
{
	public int numberOfSteps;
	// Called when the value changes, as the scene wires it.
	public System.Action onChange;
	private float _value;

	// With steps, the value snaps to the nearest step.
	public float value
	{
		get { return 1 < numberOfSteps ? Mathf.RoundToInt( _value * ( numberOfSteps - 1 ) ) / (float)( numberOfSteps - 1 ) : _value; }
		set
		{
			float newValue = Mathf.Clamp01( value );
			if( newValue == _value )
			{
				return;
			}
			_value = newValue;
			if( null != onChange )
			{
				onChange();
			}
		}
	}
}

public class UICamera : MonoBehaviour
{
	public static Camera mainCamera;
	// Screen position of the touch being sent, in pixels.
	public static Vector3 lastTouchPosition;
}
