/*
 * Runs a character customisation screen by keeping the chosen indices in one CharacterSetupInfo
 * and handing the whole object to characterRandomizer.Setup after each change. Each UI handler
 * advances one field, wraps it at the size of its list or palette, and redraws only its own label
 * or swatch. UpdateInfo redraws everything after whole-state changes. Body-part lists come from
 * the current gender's object groups, while hair, head coverings and attachments come from
 * allGender. Update turns the model while the mouse is dragged outside the registered UI rects,
 * and the R key resets.
 */
using System;
using PsychoticLab;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSetup : MonoBehaviour {
	/// <summary>
	/// The single shared state. Handlers change it in place, and OnReset replaces it with a fresh
	/// default instance.
	/// </summary>
	public CharacterSetupInfo info = new CharacterSetupInfo ();
	public CharacterRandomizer characterRandomizer;
	public Text textGender;
	public Image imageSkinColor;
	public Text textElements;
	public Text textFacialHair;
	public Text textFacialHairType;
	public Text textHeadType;
	public Text textEyebrowType;
	public Text textHair;
	public Text textHeadCovering;
	public Text textHeadCoveringType;
	public Text textTorso;
	public Text textHips;
	public Text[] textArmUpper;
	public Text[] textArmLower;
	public Text[] textHand;
	public Text[] textLeg;
	public Text textChest;
	public Text textBack;
	public Text[] textShoulder;
	public Text[] textElbow;
	public Text textHipsAttachment;
	public Text[] textKnee;
	/// <summary>
	/// Panels that block drag rotation while the pointer is inside one of them.
	/// </summary>
	public System.Collections.Generic.List <RectTransform> uiRects;
	/// <summary>
	/// Pointer position from the last processed frame of a drag, so each frame rotates only by the
	/// new movement.
	/// </summary>
	private Vector3 mousePos;
	private bool isMouseDown;
	public Image imageHairColor;
	public Image imagePrimaryColor;
	public Image imageSecondaryColor;
	public Image imageMetalPrimaryColor;
	public Image imageMetalSecondaryColor;
	public Image imageLeatherPrimaryColor;
	public Image imageLeatherSecondaryColor;
	public Image imageBodyArtColor;
	public Slider sliderBodyArt;

	private void Start () {
		// The UnitController on the randomizer's object is initialised first, and only then are
		// all labels drawn from the default info.
		characterRandomizer.gameObject.GetComponent <UnitController> ().InitSetup ();
		UpdateInfo ();
	}

	/// <summary>
	/// Labels show index + 1, so index 0 reads "1", and -1, the "none" value of optional items,
	/// reads "0".
	/// </summary>
	public void UpdateInfo () {
		textGender.text = info.gender == Gender.Male ? "Male" : "Female";
		imageSkinColor.color = GetSkinColor (info.skinColor);
		textElements.text = info.elements == Elements.Yes ? "Yes" : "No";
		textFacialHair.text = info.facialHair == FacialHair.Yes ? "Yes" : "No";
		textFacialHairType.text = (info.facialHairType + 1).ToString ();
		textHeadType.text = (info.headType + 1).ToString ();
		textEyebrowType.text = (info.eyebrowType + 1).ToString ();
		// Any covering mode other than the first two falls through to "No hair".
		textHeadCovering.text = info.headCovering == HeadCovering.HeadCoverings_Base_Hair ? "Base hair" : info.headCovering == HeadCovering.HeadCoverings_No_FacialHair ? "No facial hair" : "No hair";
		textHeadCoveringType.text = (info.headCoveringType + 1).ToString ();
		textHair.text = (info.hairType + 1).ToString ();
		textTorso.text = (info.torso + 1).ToString ();
		textHips.text = (info.hips + 1).ToString ();
		textArmUpper [0].text = (info.armUpper [0] + 1).ToString ();
		textArmUpper [1].text = (info.armUpper [1] + 1).ToString ();
		textArmLower [0].text = (info.armLower [0] + 1).ToString ();
		textArmLower [1].text = (info.armLower [1] + 1).ToString ();
		textHand [0].text = (info.hand [0] + 1).ToString ();
		textHand [1].text = (info.hand [1] + 1).ToString ();
		textLeg [0].text = (info.leg [0] + 1).ToString ();
		textLeg [1].text = (info.leg [1] + 1).ToString ();
		textChest.text = (info.chest + 1).ToString ();
		textBack.text = (info.back + 1).ToString ();
		textShoulder [0].text = (info.shoulder [0] + 1).ToString ();
		textShoulder [1].text = (info.shoulder [1] + 1).ToString ();
		textElbow [0].text = (info.elbow [0] + 1).ToString ();
		textElbow [1].text = (info.elbow [1] + 1).ToString ();
		textHipsAttachment.text = (info.hipsAttachment + 1).ToString ();
		textKnee [0].text = (info.knee [0] + 1).ToString ();
		textKnee [1].text = (info.knee [1] + 1).ToString ();
		// The hair swatch indexes the palette picked by skin colour, so hairColor must be in range
		// for that palette.
		imageHairColor.color = ConvColor (GetHairColor (info.skinColor) [info.hairColor]);
		imagePrimaryColor.color = ConvColor (characterRandomizer.primary [info.primaryColor]);
		imageSecondaryColor.color = ConvColor (characterRandomizer.secondary [info.secondaryColor]);
		imageMetalPrimaryColor.color = ConvColor (characterRandomizer.metalPrimary [info.metalPrimaryColor]);
		imageMetalSecondaryColor.color = ConvColor (characterRandomizer.metalSecondary [info.metalSecondaryColor]);
		imageLeatherPrimaryColor.color = ConvColor (characterRandomizer.leatherPrimary [info.leatherPrimaryColor]);
		imageLeatherSecondaryColor.color = ConvColor (characterRandomizer.leatherSecondary [info.leatherSecondaryColor]);
		imageBodyArtColor.color = ConvColor (characterRandomizer.bodyArt [info.bodyArtColor]);
		sliderBodyArt.value = info.bodyArtAmount;
	}

	/// <summary>
	/// A rect counts only if its object is active itself and in the hierarchy. The first hit
	/// returns true, and an empty list gives false.
	/// </summary>
	public bool IsOverInterface () {
		foreach (var item in uiRects) {
			if (item.gameObject.activeSelf && item.gameObject.activeInHierarchy) {
				if (GetWorldRect (item, item.lossyScale).Contains (Input.mousePosition)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The origin is corner 0, the bottom-left world corner, and the size is the local rect scaled
	/// by the given factor. For example, 200x100 at scale 1.5 gives 300x150. The Vector3 lossyScale
	/// passed by the caller converts to Vector2, dropping z. Input.mousePosition is in screen
	/// pixels, so the test matches only where these world coordinates are pixel coordinates.
	/// </summary>
	public static Rect GetWorldRect (RectTransform rt, Vector2 scale) {
		Vector3[] corners = new Vector3 [4];
		rt.GetWorldCorners (corners);
		return new Rect (corners [0], new Vector2 (scale.x * rt.rect.size.x, scale.y * rt.rect.size.y));
	}

	private void Update () {
		// A press records the start point. Without it the first drag frame would use a stale
		// position.
		if (Input.GetMouseButtonDown (0)) {
			mousePos = Input.mousePosition;
			isMouseDown = true;
		}
		if (Input.GetMouseButtonUp (0)) {
			isMouseDown = false;
		}
		// The UI check runs every frame. While the pointer is over a panel, mousePos is not
		// refreshed, so leaving the panel applies all the movement made over it at once.
		if (!IsOverInterface () && isMouseDown) {
			Vector3 dt = Input.mousePosition - mousePos;
			mousePos = Input.mousePosition;
			// Rotation is about Y at -0.5 degrees per pixel of horizontal movement. For example,
			// 40 px to the right turns the model by -20 degrees.
			characterRandomizer.transform.Rotate (0f, -dt.x * 0.5f, 0f);
		}

		if (Input.GetKeyDown (KeyCode.R)) {
			OnReset ();
		}

	}

	public void OnGender () {
		// Only gender and its label change here. Part indices are kept as they are, even though
		// GetCharacterObjectGroups now returns the other gender's lists.
		info.gender = info.gender == Gender.Male ? Gender.Female : Gender.Male;
		textGender.text = info.gender == Gender.Male ? "Male" : "Female";
		characterRandomizer.Setup (info);
	}

	public void OnSkinColor () {
		// Values cycle in enum order and wrap to 0 after Elf, so this relies on Elf being the last
		// skin value.
		info.skinColor++;
		if (info.skinColor > SkinColor.Elf) {
			info.skinColor = 0;
		}
		imageSkinColor.color = GetSkinColor (info.skinColor);
		// The hair palette follows the skin colour, so the hair index wraps into the new palette and
		// its swatch is redrawn.
		if (info.hairColor >= GetHairColor (info.skinColor).Length) {
			info.hairColor = 0;
		}
		imageHairColor.color = ConvColor (GetHairColor (info.skinColor) [info.hairColor]);
		characterRandomizer.Setup (info);
	}

	/// <summary>
	/// The swatch is the first entry of each skin palette. Any value outside the four cases throws.
	/// </summary>
	private Color GetSkinColor (SkinColor skinColor) {
		switch (skinColor) {
			case SkinColor.White:
				return characterRandomizer.whiteSkin [0];
			case SkinColor.Brown:
				return characterRandomizer.brownSkin [0];
			case SkinColor.Black:
				return characterRandomizer.blackSkin [0];
			case SkinColor.Elf:
				return characterRandomizer.elfSkin [0];
			default:
				throw new ArgumentOutOfRangeException ("skinColor", skinColor, null);
		}
	}

	public CharacterObjectGroups GetCharacterObjectGroups () {
		// Every per-gender count in this class goes through here, so the counts follow the current
		// gender.
		return info.gender == Gender.Male ? characterRandomizer.male : characterRandomizer.female;
	}

	public void OnElements () {
		info.elements = info.elements == Elements.Yes ? Elements.No : Elements.Yes;
		textElements.text = info.elements == Elements.Yes ? "Yes" : "No";
		// The head list switches between headAllElements and headNoElements, which OnHeadType uses
		// as its bound. Resetting to 0 keeps the index valid in either list.
		info.headType = 0;
		textHeadType.text = (info.headType + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnFacialHair () {
		info.facialHair = info.facialHair == FacialHair.Yes ? FacialHair.No : FacialHair.Yes;
		textFacialHair.text = info.facialHair == FacialHair.Yes ? "Yes" : "No";
		characterRandomizer.Setup (info);
	}

	public void OnFacialHairType () {
		info.facialHairType++;
		// Picking a facial-hair type forces Base_Hair covering mode. The increment happens before
		// the bound check, so with 3 types, index 2 becomes 3 and wraps to 0.
		SetHeadCovering (HeadCovering.HeadCoverings_Base_Hair);
		var characterObjects = GetCharacterObjectGroups ();
		if (info.facialHairType >= characterObjects.facialHair.Count) {
			info.facialHairType = 0;
		}
		textFacialHairType.text = (info.facialHairType + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnHeadType () {
		info.headType++;
		var characterObjects = GetCharacterObjectGroups ();
		// The initial 1 is always overwritten by one of the two branches.
		int count = 1;
		if (info.elements == Elements.Yes) {
			count = characterObjects.headAllElements.Count;
		} else {
			count = characterObjects.headNoElements.Count;
		}
		if (info.headType >= count) {
			info.headType = 0;
		}
		textHeadType.text = (info.headType + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnEyebrowType () {
		info.eyebrowType++;
		var characterObjects = GetCharacterObjectGroups ();
		if (info.eyebrowType >= characterObjects.eyebrow.Count) {
			info.eyebrowType = 0;
		}
		textEyebrowType.text = (info.eyebrowType + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnHeadCovering () {
		info.headCovering++;
		if (info.headCovering > HeadCovering.HeadCoverings_No_Hair) {
			info.headCovering = 0;
		}
		// -1 means no covering item. The next OnHeadCoveringType press moves it to 0.
		info.headCoveringType = -1;
		textHeadCovering.text = info.headCovering == HeadCovering.HeadCoverings_Base_Hair ? "Base hair" : info.headCovering == HeadCovering.HeadCoverings_No_FacialHair ? "No facial hair" : "No hair";
		characterRandomizer.Setup (info);
	}

	// A new covering mode drops the covering item, as OnHeadCovering does, since its index belongs
	// to the old mode's list.
	private void SetHeadCovering (HeadCovering headCovering) {
		if (info.headCovering != headCovering) {
			info.headCovering = headCovering;
			info.headCoveringType = -1;
		}
		textHeadCovering.text = info.headCovering == HeadCovering.HeadCoverings_Base_Hair ? "Base hair" : info.headCovering == HeadCovering.HeadCoverings_No_FacialHair ? "No facial hair" : "No hair";
		// This label is refreshed here because the covering item may have just been cleared to -1.
		textHeadCoveringType.text = (info.headCoveringType + 1).ToString ();
	}

	public void OnHeadCoveringType () {
		// The covering item cycles through -1 as well. With 2 items in the current mode's list the
		// sequence is -1, 0, 1, -1, shown as 0, 1, 2, 0.
		info.headCoveringType++;
		int count = 1;
		if (info.headCovering == HeadCovering.HeadCoverings_Base_Hair) {
			count = characterRandomizer.allGender.headCoverings_Base_Hair.Count;
		} else if (info.headCovering == HeadCovering.HeadCoverings_No_FacialHair) {
			count = characterRandomizer.allGender.headCoverings_No_FacialHair.Count;
		} else {
			count = characterRandomizer.allGender.headCoverings_No_Hair.Count;
		}
		if (info.headCoveringType >= count) {
			info.headCoveringType = -1;
		}
		textHeadCoveringType.text = (info.headCoveringType + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnHair () {
		info.hairType++;
		// Picking a hair style forces No_FacialHair covering mode, so a previous covering item
		// from another mode is dropped.
		SetHeadCovering (HeadCovering.HeadCoverings_No_FacialHair);
		if (info.hairType >= characterRandomizer.allGender.all_Hair.Count) {
			info.hairType = 0;
		}
		textHair.text = (info.hairType + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnTorso () {
		info.torso++;
		var characterObjects = GetCharacterObjectGroups ();
		if (info.torso >= characterObjects.torso.Count) {
			info.torso = 0;
		}
		textTorso.text = (info.torso + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnHips () {
		info.hips++;
		var characterObjects = GetCharacterObjectGroups ();
		if (info.hips >= characterObjects.hips.Count) {
			info.hips = 0;
		}
		textHips.text = (info.hips + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnArmUpper (int index) {
		// Each call advances both entries, [0] and [1]. The bound comes from the list chosen by
		// index (0 takes the right list, anything else the left) and applies to both. For example,
		// with 4 right entries, indices 3 and 1 become 0 and 2.
		for (int i = 0; i < 2; ++i) {
			info.armUpper [i]++;
			var characterObjects = GetCharacterObjectGroups ();
			int count = index == 0 ? characterObjects.arm_Upper_Right.Count : characterObjects.arm_Upper_Left.Count;
			if (info.armUpper [i] >= count) {
				info.armUpper [i] = 0;
			}
		}
		textArmUpper [0].text = (info.armUpper [0] + 1).ToString ();
		textArmUpper [1].text = (info.armUpper [1] + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnArmLower (int index) {
		// Same two-entry pattern as OnArmUpper, bounded by the lower-arm list that index selects.
		for (int i = 0; i < 2; ++i) {
			info.armLower [i]++;
			var characterObjects = GetCharacterObjectGroups ();
			int count = index == 0 ? characterObjects.arm_Lower_Right.Count : characterObjects.arm_Lower_Left.Count;
			if (info.armLower [i] >= count) {
				info.armLower [i] = 0;
			}
		}
		textArmLower [0].text = (info.armLower [0] + 1).ToString ();
		textArmLower [1].text = (info.armLower [1] + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnHand (int index) {
		// Same two-entry pattern, bounded by the hand list that index selects.
		for (int i = 0; i < 2; ++i) {
			info.hand [i]++;
			var characterObjects = GetCharacterObjectGroups ();
			int count = index == 0 ? characterObjects.hand_Right.Count : characterObjects.hand_Left.Count;
			if (info.hand [i] >= count) {
				info.hand [i] = 0;
			}
		}
		textHand [0].text = (info.hand [0] + 1).ToString ();
		textHand [1].text = (info.hand [1] + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnLeg (int index) {
		// Same two-entry pattern, bounded by the leg list that index selects.
		for (int i = 0; i < 2; ++i) {
			info.leg [i]++;
			var characterObjects = GetCharacterObjectGroups ();
			int count = index == 0 ? characterObjects.leg_Right.Count : characterObjects.leg_Left.Count;
			if (info.leg [i] >= count) {
				info.leg [i] = 0;
			}
		}
		textLeg [0].text = (info.leg [0] + 1).ToString ();
		textLeg [1].text = (info.leg [1] + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnChest () {
		info.chest++;
		// Attachments wrap to -1 instead of 0, so the cycle includes an empty slot. With 3 chest
		// items: 2 becomes -1, shown as "0", and then 0 again.
		if (info.chest >= characterRandomizer.allGender.chest_Attachment.Count) {
			info.chest = -1;
		}
		textChest.text = (info.chest + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnBack () {
		info.back++;
		// Same -1 wrap as OnChest, bounded by the allGender back list.
		if (info.back >= characterRandomizer.allGender.back_Attachment.Count) {
			info.back = -1;
		}
		textBack.text = (info.back + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnShoulder (int index) {
		// Two-entry pattern like OnArmUpper, but the bound comes from allGender and the wrap goes
		// to -1 (none).
		for (int i = 0; i < 2; ++i) {
			info.shoulder [i]++;
			int count = index == 0 ? characterRandomizer.allGender.shoulder_Attachment_Right.Count : characterRandomizer.allGender.shoulder_Attachment_Left.Count;
			if (info.shoulder [i] >= count) {
				info.shoulder [i] = -1;
			}
		}
		textShoulder [0].text = (info.shoulder [0] + 1).ToString ();
		textShoulder [1].text = (info.shoulder [1] + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnElbow (int index) {
		// Same as OnShoulder, using the elbow attachment lists.
		for (int i = 0; i < 2; ++i) {
			info.elbow [i]++;
			int count = index == 0 ? characterRandomizer.allGender.elbow_Attachment_Right.Count : characterRandomizer.allGender.elbow_Attachment_Left.Count;
			if (info.elbow [i] >= count) {
				info.elbow [i] = -1;
			}
		}
		textElbow [0].text = (info.elbow [0] + 1).ToString ();
		textElbow [1].text = (info.elbow [1] + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnHipsAttachment () {
		info.hipsAttachment++;
		// Same -1 wrap as OnChest, bounded by the hips attachment list.
		if (info.hipsAttachment >= characterRandomizer.allGender.hips_Attachment.Count) {
			info.hipsAttachment = -1;
		}
		textHipsAttachment.text = (info.hipsAttachment + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnKnee (int index) {
		// Same as OnShoulder, using the knee lists.
		for (int i = 0; i < 2; ++i) {
			info.knee [i]++;
			int count = index == 0 ? characterRandomizer.allGender.knee_Attachement_Right.Count : characterRandomizer.allGender.knee_Attachement_Left.Count;
			if (info.knee [i] >= count) {
				info.knee [i] = -1;
			}
		}
		textKnee [0].text = (info.knee [0] + 1).ToString ();
		textKnee [1].text = (info.knee [1] + 1).ToString ();
		characterRandomizer.Setup (info);
	}

	public void OnReset () {
		// Every element id from every ItemInfo group is hidden, including the male and female
		// variants. This happens before the fresh info is drawn and applied.
		foreach (var grp in ItemInfo.instance.groups) {
			foreach (var item in grp.items) {
				foreach (var obj in item.items) {
					ShowElement (false, obj);
				}
				foreach (var obj in item.itemsMale) {
					ShowElement (false, obj);
				}
				foreach (var obj in item.itemsFemale) {
					ShowElement (false, obj);
				}
			}
		}
		// A new instance, rather than edited fields, returns every index and colour to its default
		// at once.
		info = new CharacterSetupInfo ();
		UpdateInfo ();
		characterRandomizer.Setup (info);
	}

	public void OnRnd () {
		// Gender is set first so that the counts from GetCharacterObjectGroups below come from the
		// new gender. Random.Range with ints excludes the upper bound, so the skin value is 0 to
		// 3.
		info.gender = UnityEngine.Random.Range (0, 100) < 50 ? Gender.Male : Gender.Female;
		info.skinColor = (SkinColor)UnityEngine.Random.Range (0, 4);
		Color[] hairColors = GetHairColor (info.skinColor);
		// Hair colour is drawn from the new skin's palette, which keeps UpdateInfo's palette
		// lookup in range.
		info.hairColor = UnityEngine.Random.Range (0, hairColors.Length);
		info.bodyArtColor = UnityEngine.Random.Range (0, characterRandomizer.bodyArt.Length);
		var characterObjects = GetCharacterObjectGroups ();
		// The head list follows the current elements setting, which is not randomised here.
		info.headType = UnityEngine.Random.Range (0, info.elements == Elements.Yes ? characterObjects.headAllElements.Count : characterObjects.headNoElements.Count);
		info.hairType = UnityEngine.Random.Range (0, characterRandomizer.allGender.all_Hair.Count);
		info.facialHairType = UnityEngine.Random.Range (0, characterObjects.facialHair.Count);
		info.eyebrowType = UnityEngine.Random.Range (0, characterObjects.eyebrow.Count);
		// SetHeadCovering keeps the covering item when the drawn mode equals the current one. Body
		// parts, attachments and the other colours are left unchanged.
		SetHeadCovering (UnityEngine.Random.Range (0, 100) < 50 ? HeadCovering.HeadCoverings_No_FacialHair : HeadCovering.HeadCoverings_Base_Hair);
		UpdateInfo ();
		characterRandomizer.Setup (info);
	}

	public void OnHairColor () {
		info.hairColor++;
		// Wraps at the palette of the current skin colour, since each skin has its own hair
		// palette.
		Color[] hairColors = GetHairColor (info.skinColor);
		if (info.hairColor >= hairColors.Length) {
			info.hairColor = 0;
		}
		imageHairColor.color = ConvColor (GetHairColor (info.skinColor) [info.hairColor]);
		characterRandomizer.Setup (info);
	}

	/// <summary>
	/// Returns the randomizer's array itself. Any value outside the four cases throws.
	/// </summary>
	private Color[] GetHairColor (SkinColor skinColor) {
		switch (skinColor) {
			case SkinColor.White:
				return characterRandomizer.whiteHair;
			case SkinColor.Brown:
				return characterRandomizer.brownHair;
			case SkinColor.Black:
				return characterRandomizer.blackHair;
			case SkinColor.Elf:
				return characterRandomizer.elfHair;
			default:
				throw new ArgumentOutOfRangeException ("skinColor", skinColor, null);
		}
	}

	private Color ConvColor (Color color) {
		// Alpha is forced to 1, so swatches are opaque whatever alpha the palette stores.
		return new Color (color.r, color.g, color.b, 1f);
	}

	public void OnPrimaryColor () {
		// Same increment-then-wrap-to-0 pattern for each palette handler below, bounded by the
		// palette's Length.
		info.primaryColor++;
		if (info.primaryColor >= characterRandomizer.primary.Length) {
			info.primaryColor = 0;
		}
		imagePrimaryColor.color = ConvColor (characterRandomizer.primary [info.primaryColor]);
		characterRandomizer.Setup (info);
	}

	public void OnSecondaryColor () {
		info.secondaryColor++;
		if (info.secondaryColor >= characterRandomizer.secondary.Length) {
			info.secondaryColor = 0;
		}
		imageSecondaryColor.color = ConvColor (characterRandomizer.secondary [info.secondaryColor]);
		characterRandomizer.Setup (info);
	}

	public void OnMetalPrimaryColor () {
		info.metalPrimaryColor++;
		if (info.metalPrimaryColor >= characterRandomizer.metalPrimary.Length) {
			info.metalPrimaryColor = 0;
		}
		imageMetalPrimaryColor.color = ConvColor (characterRandomizer.metalPrimary [info.metalPrimaryColor]);
		characterRandomizer.Setup (info);
	}

	public void OnMetalSecondaryColor () {
		info.metalSecondaryColor++;
		if (info.metalSecondaryColor >= characterRandomizer.metalSecondary.Length) {
			info.metalSecondaryColor = 0;
		}
		imageMetalSecondaryColor.color = ConvColor (characterRandomizer.metalSecondary [info.metalSecondaryColor]);
		characterRandomizer.Setup (info);
	}

	public void OnLeatherPrimaryColor () {
		info.leatherPrimaryColor++;
		if (info.leatherPrimaryColor >= characterRandomizer.leatherPrimary.Length) {
			info.leatherPrimaryColor = 0;
		}
		imageLeatherPrimaryColor.color = ConvColor (characterRandomizer.leatherPrimary [info.leatherPrimaryColor]);
		characterRandomizer.Setup (info);
	}

	public void OnLeatherSecondaryColor () {
		info.leatherSecondaryColor++;
		if (info.leatherSecondaryColor >= characterRandomizer.leatherSecondary.Length) {
			info.leatherSecondaryColor = 0;
		}
		imageLeatherSecondaryColor.color = ConvColor (characterRandomizer.leatherSecondary [info.leatherSecondaryColor]);
		characterRandomizer.Setup (info);
	}

	public void OnBodyArtColor () {
		info.bodyArtColor++;
		if (info.bodyArtColor >= characterRandomizer.bodyArt.Length) {
			info.bodyArtColor = 0;
		}
		imageBodyArtColor.color = ConvColor (characterRandomizer.bodyArt [info.bodyArtColor]);
		characterRandomizer.Setup (info);
	}

	public void OnSliderBodyArt () {
		// The only Setup call in this class that passes a second argument, false.
		info.bodyArtAmount = sliderBodyArt.value;
		characterRandomizer.Setup (info, false);
	}

	public void ShowElement (bool isShow, string id) {
		characterRandomizer.ShowElement (isShow, id);
	}

	public GameObject GetPrefab (string id) {
		return characterRandomizer.GetPrefab (id);
	}

	public void ApplyEquip (ItemInfoItem item, ItemInfoGroup gr) {
		// The gender flag comes from info at call time, so equipment follows the current gender
		// choice.
		bool isMale = info.gender == Gender.Male;
		characterRandomizer.ApplyEquip (item, gr, isMale);
	}

	public void ClearEquip (ItemInfoGroup gr) {
		characterRandomizer.ClearEquip (gr);
	}

}
