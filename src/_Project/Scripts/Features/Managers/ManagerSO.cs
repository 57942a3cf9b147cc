/*
 * Asset type describing one manager template: its id, display name, star rating, icon and type.
 * Runtime manager records point back to it by id.
 */
using UnityEngine;

namespace _Project.Scripts.Features.Managers
{
	[CreateAssetMenu(fileName = "Manager", menuName = "ScriptableObjects/Manager", order = 0)]
	public class ManagerSO : ScriptableObject
	{
		[field: SerializeField] public string ManagerId { get; set; }
		[field: SerializeField] public string ManagerName { get; set; }

		[field: Range(1, 6)]
		[field: SerializeField] public int Stars { get; set; }

		[field: SerializeField] public Sprite Icon { get; set; }
		[field: SerializeField] public ManagerType ManagerType { get; set; }
	}
}
