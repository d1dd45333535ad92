// Stand-in for the Unity engine's maths, colour, camera and physics types (UnityEngine).
// The camera is a UI camera: one world unit a screen pixel, the screen's centre on its position, looking along +z.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public static Vector3 zero { get { return new Vector3( 0f, 0f, 0f ); } }
		public static Vector3 one { get { return new Vector3( 1f, 1f, 1f ); } }
		public float magnitude { get { return (float)Math.Sqrt( x * x + y * y + z * z ); } }
		/// <summary>
		/// Any index other than 0 or 1 gives z in this stub, unlike Unity, which throws for an
		/// index outside 0 to 2.
		/// </summary>
		public float this[int index] { get { return 0 == index ? x : ( 1 == index ? y : z ); } }

		public Vector3( float x, float y, float z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
		//---------------------------
		public static Vector3 LerpUnclamped( Vector3 a, Vector3 b, float t )
		{
			return a + ( b - a ) * t;
		}
		//---------------------------
		// Turns the direction along the arc between a and b and moves the length linearly.
		public static Vector3 SlerpUnclamped( Vector3 a, Vector3 b, float t )
		{
			float lengthA = a.magnitude;
			float lengthB = b.magnitude;
			if( lengthA < 1e-6f || lengthB < 1e-6f )
			{
				return LerpUnclamped( a, b, t );
			}
			Vector3 dirA = a * ( 1f / lengthA );
			Vector3 dirB = b * ( 1f / lengthB );
			double angle = Math.Acos( Math.Clamp( dirA.x * dirB.x + dirA.y * dirB.y + dirA.z * dirB.z, -1f, 1f ) );
			double sin = Math.Sin( angle );
			if( sin < 1e-6 )
			{
				return LerpUnclamped( a, b, t );
			}
			Vector3 dir = dirA * (float)( Math.Sin( ( 1 - t ) * angle ) / sin ) + dirB * (float)( Math.Sin( t * angle ) / sin );
			return dir * ( lengthA + ( lengthB - lengthA ) * t );
		}
		//---------------------------
		public override string ToString()
		{
			return string.Format( "({0:F1}, {1:F1}, {2:F1})", x, y, z );
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity { get { return new Quaternion( 0f, 0f, 0f, 1f ); } }

		public Quaternion( float x, float y, float z, float w )
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		//---------------------------
		public static Quaternion operator *( Quaternion a, Quaternion b )
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );
		}
		//---------------------------
		// Degrees, applied around z, then x, then y.
		public static Quaternion Euler( float x, float y, float z )
		{
			return axis( 0f, 1f, 0f, y ) * axis( 1f, 0f, 0f, x ) * axis( 0f, 0f, 1f, z );
		}
		//---------------------------
		private static Quaternion axis( float ax, float ay, float az, float degree )
		{
			double half = degree * Math.PI / 360.0;
			float sin = (float)Math.Sin( half );
			return new Quaternion( ax * sin, ay * sin, az * sin, (float)Math.Cos( half ) );
		}
		//---------------------------
		// Along the shorter arc; t outside 0..1 goes on past the ends.
		public static Quaternion SlerpUnclamped( Quaternion a, Quaternion b, float t )
		{
			double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			float sign = 1f;
			if( dot < 0 )
			{
				dot = -dot;
				sign = -1f;
			}
			double angle = Math.Acos( Math.Min( dot, 1.0 ) );
			double sin = Math.Sin( angle );
			float wa = 1f - t;
			float wb = t;
			if( sin > 1e-6 )
			{
				wa = (float)( Math.Sin( ( 1 - t ) * angle ) / sin );
				wb = (float)( Math.Sin( t * angle ) / sin );
			}
			wb *= sign;
			return new Quaternion( a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb );
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public static Color white { get { return new Color( 1f, 1f, 1f ); } }
		public static Color gray { get { return new Color( 0.5f, 0.5f, 0.5f ); } }

		public Color( float r, float g, float b )
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}
		//---------------------------
		public override string ToString()
		{
			return string.Format( "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a );
		}
	}

	public class Camera : Component
	{
		//---------------------------
		public Vector3 ViewportToWorldPoint( Vector3 viewport )
		{
			// This ignores the camera's rotation, projection and viewport rect, which Unity's
			// camera uses to map viewport points.
			return transform.position + new Vector3( ( viewport.x - 0.5f ) * Screen.width, ( viewport.y - 0.5f ) * Screen.height, viewport.z );
		}
		//---------------------------
		public Ray ScreenPointToRay( Vector3 screenPos )
		{
			return new Ray( ViewportToWorldPoint( new Vector3( screenPos.x / Screen.width, screenPos.y / Screen.height, 0f ) ), new Vector3( 0f, 0f, 1f ) );
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray( Vector3 origin, Vector3 direction )
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public abstract class Collider : Component
	{
		internal static List<Collider> s_colliderList = new List<Collider>();

		public Collider()
		{
			s_colliderList.Add( this );
		}
		//---------------------------
		internal abstract bool raycast( Ray ray, out float distance );
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		//---------------------------
		// The slab test against the box around the object's position.
		internal override bool raycast( Ray ray, out float distance )
		{
			// The box here is not rotated or scaled with the transform, unlike a Unity
			// BoxCollider.
			Vector3 min = transform.position + center - size * 0.5f;
			Vector3 max = min + size;
			float near = 0f;
			float far = float.PositiveInfinity;
			distance = 0f;
			for( int i = 0; i < 3; ++i )
			{
				if( Math.Abs( ray.direction[i] ) < 1e-6f )
				{
					if( ray.origin[i] < min[i] || max[i] < ray.origin[i] )
					{
						return false;
					}
					continue;
				}
				float t1 = ( min[i] - ray.origin[i] ) / ray.direction[i];
				float t2 = ( max[i] - ray.origin[i] ) / ray.direction[i];
				near = Math.Max( near, Math.Min( t1, t2 ) );
				far = Math.Min( far, Math.Max( t1, t2 ) );
				if( far < near )
				{
					return false;
				}
			}
			// A ray that starts inside the box hits it at distance 0 here, while Unity's raycasts
			// do not detect a collider the ray starts inside.
			distance = near;
			return true;
		}
	}

	public static class Physics
	{
		//---------------------------
		// The nearest collider of an active object on the ray within maxDistance.
		public static bool Raycast( Ray ray, out RaycastHit hitInfo, float maxDistance )
		{
			hitInfo = new RaycastHit();
			foreach( Collider collider in Collider.s_colliderList )
			{
				float distance;
				// There is no layer mask and no check of the collider's own enabled flag, unlike
				// Unity, which skips disabled colliders and the Ignore Raycast layer.
				if( collider != null && collider.gameObject.activeInHierarchy && collider.raycast( ray, out distance ) && distance <= maxDistance )
				{
					maxDistance = distance;
					hitInfo.collider = collider;
					hitInfo.distance = distance;
				}
			}
			return null != hitInfo.collider;
		}
	}
}
