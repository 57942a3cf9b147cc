/*
 * An inspector-editable asset holding a width and a height; ToVector2 returns them as x and y.
 */
using UnityEngine;

namespace _Project.Scripts.ScriptableObjects
{
	[CreateAssetMenu(fileName = "Dimension2D", menuName = "ScriptableObjects/Dimension2D")]
	public class Dimension2D : ScriptableObject
	{
		public float width;
		public float height;

		public Vector2 ToVector2()
		{
			return new Vector2(width, height);
		}
	}
}
