/*
 * Tracks which coloured door keys the player holds and shows or hides a matching UI image for each
 * one. The set holds at most one key per colour, so a second key of a held colour changes nothing,
 * and a single ConsumeKey removes that colour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DoorKeyManager {

	private readonly Image greenImage;
	private readonly Image pinkImage;
    private readonly Image yellowImage;
    private readonly HashSet<DoorKeyColor> keys = new HashSet<DoorKeyColor>();

	public DoorKeyManager(Image greenImage, Image pinkImage, Image yellowImage) {
		this.greenImage = greenImage;
		this.pinkImage = pinkImage;
        this.yellowImage = yellowImage;
    }

    public void AddKey(DoorKeyColor color) {
        keys.Add(color);
        if (color == DoorKeyColor.GREEN) {
            greenImage.enabled = true;
        }
        if (color == DoorKeyColor.PINK) {
			pinkImage.enabled = true;
		}
        if (color == DoorKeyColor.YELLOW) {
            yellowImage.enabled = true;
        }
    } 

	public bool HasKeyColor(DoorKeyColor color) {
        return keys.Contains(color);
	}

	/// <summary>
	/// Removing a colour that isn't held does no harm; its image is just disabled again.
	/// </summary>
	public void ConsumeKey(DoorKeyColor color) {
		keys.Remove(color);
		if (color == DoorKeyColor.GREEN) {
			greenImage.enabled = false;
		}
		if (color == DoorKeyColor.PINK) {
			pinkImage.enabled = false;
		}
        if (color == DoorKeyColor.YELLOW) {
            yellowImage.enabled = false;
        }
    }
}
