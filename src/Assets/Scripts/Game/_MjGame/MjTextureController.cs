/*
 * Maps saved wallpaper and tile-back keys to sprites and applies them. Awake builds two lookup
 * tables from a prefix plus a two-digit, one-based index and sets the static instance; Start then
 * applies the choices saved in MjSave. SetWallpaper sets the sprite of every listed wall renderer.
 * SetTile replaces sprite slot 1 of each object in eleven named pool lists. Each setter writes its
 * key back to MjSave only when the key was found.
 */
using System.Collections.Generic;
using UnityEngine;

public class MjTextureController : MonoBehaviour {

	public static MjTextureController instance;

	public Sprite[] wallpapers = new Sprite[5];
	public Sprite[] stand;
	public Sprite[] standLR;
	public Sprite[] standU;

	public Sprite[] faceUp = new Sprite[5];
	public Sprite[] faceDown = new Sprite[5];

	public Sprite[] faceUpH = new Sprite[5];
	public Sprite[] faceDownH = new Sprite[5];

	public List<SpriteRenderer> wallrenderers = new List<SpriteRenderer>();

	Dictionary<string, Sprite> wallpaperDict = new Dictionary<string, Sprite>();
	Dictionary<string, int> tileDict = new Dictionary<string, int>();

	void Awake() {
		for (int i = 0; i < wallpapers.Length; i++) {
			string numberString = string.Empty;
			// Pads to two digits: index 0 gives "PICITD01" and index 9 gives "PICITD10".
			if(i + 1 < 10) {
				numberString = "0";
			}
			numberString += (i + 1).ToString();

			wallpaperDict.Add("PICITD" + numberString, wallpapers[i]);

		}
		
		for (int i = 0; i < stand.Length; i++) {
			string numberString = string.Empty;
			if (i + 1 < 10) {
				numberString = "0";
			}
			numberString += (i + 1).ToString();
			
			// The tile index is the position in stand. The same index is used for every other tile
			// array, so they need at least as many entries as stand.
			tileDict.Add("PICITP" + numberString, i);
			
		}

		instance = this;
	}

	void Start() {
		SetWallpaper(MjSave.instance.wallpaper);
		SetTile(MjSave.instance.tileback);
	}

	public void SetWallpaper(string key) {
		// A null or unknown key does nothing and leaves the saved value unchanged.
		if (key != null && wallpaperDict.ContainsKey(key)) {
			// When the localized "evnt" text is "xmas", "PICITD01" shows the last wallpaper
			// instead, but the saved key stays "PICITD01".
			if (key == "PICITD01" && TextLocalization.Language.text("evnt") == "xmas") {
				changeWallPaper(wallpapers[wallpapers.Length-1]);
			} else {
				changeWallPaper(wallpaperDict[key]);
			}
			MjSave.instance.wallpaper = key;
		}
	}

	void changeWallPaper(Sprite img) {
		for (int i = 0; i < wallrenderers.Count; i++) {
			wallrenderers[i].sprite = img;
		}
	}

	public void SetTile(string key) {
		if(key != null && tileDict.ContainsKey(key)) {
			int i = tileDict[key];
			// Each pooled object is cast to SpriteSet, and its slot 1 gets the new back.
			object[] list = ObjectPool.instance.GetList("faceup");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = faceUp[i];
			}
			
			list = ObjectPool.instance.GetList("faceupU");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = faceUp[i];
			}
			
			list = ObjectPool.instance.GetList("stand");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = stand[i];
			}

			
			list = ObjectPool.instance.GetList("facedown");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = faceDown[i];
			}

			list = ObjectPool.instance.GetList("facedownU");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = faceDown[i];
			}

			list = ObjectPool.instance.GetList("standU");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = standU[i];
			}
			
			// Left and right standing tiles share standLR; faceupL and faceupR below likewise
			// share faceUpH.
			list = ObjectPool.instance.GetList("standL");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = standLR[i];
			}
			
			list = ObjectPool.instance.GetList("standR");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = standLR[i];
			}
			
			//Horizontal
			list = ObjectPool.instance.GetList("faceupL");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = faceUpH[i];
			}
			
			list = ObjectPool.instance.GetList("faceupR");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = faceUpH[i];
			}
			
			list = ObjectPool.instance.GetList("facedownLR");
			for (int j = 0; j < list.Length; j++) {
				((SpriteSet)list[j]).sprite[1].sprite = faceDownH[i];
			}

			MjSave.instance.tileback = key;
		}
	}
}
