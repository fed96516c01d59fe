/*
 * Drives a modular character model whose parts are child GameObjects that are switched on and off.
 * Awake builds the part lists of three group objects by reflection from containers under the
 * model. Setup then hides every part except those named by worn equipment, shows one part per slot
 * by index from a CharacterSetupInfo, and writes palette colours into this instance's material.
 * The equipment methods toggle parts by name anywhere under the model through ShowElement, reading
 * groups and items from ItemInfo.instance. Fill has to have run before Setup, because HideAll
 * reads every public field of the group objects as a List<GameObject>.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PsychoticLab
{
    /// <summary>
    /// Shows the parts and colours a CharacterSetupInfo selects, and the equipment parts, on the
    /// modular character model.
    /// </summary>
    public class CharacterRandomizer : MonoBehaviour
    {
        public CharacterObjectGroups male = new CharacterObjectGroups();
        public CharacterObjectGroups female = new CharacterObjectGroups();
        public CharacterObjectListsAllGender allGender = new CharacterObjectListsAllGender();

        public Color[] whiteSkin, brownSkin, blackSkin, elfSkin;
        public Color[] whiteHair, brownHair, blackHair, elfHair;
        public Color[] primary, secondary, metalPrimary, metalSecondary, leatherPrimary, leatherSecondary, bodyArt;

        public Material material;

        private void Awake()
        {
            // Own copy, so network clones of the model don't recolour each other.
            if (material != null)
            {
                material = new Material(material);
            }
            Fill(male, "male");
            Fill(female, "female");
            Fill(allGender, "allGender");
        }

        /// <summary>
        /// The direct child rootName holds one container per list field, named like the field;
        /// its children, in order, become the list.
        /// </summary>
        private void Fill(object groups, string rootName)
        {
            Transform root = transform.Find(rootName);
            if (root == null)
            {
                Debug.Log("CharacterRandomizer: no container " + rootName);
                // A missing container only logs, and the group object keeps whatever its fields
                // already held.
                return;
            }
            // GetFields returns public fields only; a field with no container of its name is
            // skipped and keeps its earlier value.
            foreach (FieldInfo f in groups.GetType().GetFields())
            {
                Transform c = root.Find(f.Name);
                if (c == null)
                    continue;
                var list = new List<GameObject>();
                for (int i = 0; i < c.childCount; i++)
                    list.Add(c.GetChild(i).gameObject);
                // The child order under the container gives the index that Show uses, so with
                // children A, B, C under "torso", info.torso = 1 selects B; reordering children in
                // the hierarchy changes which part an index selects.
                f.SetValue(groups, list);
            }
        }

        public void Setup(CharacterSetupInfo info)
        {
            // Worn equipment parts are kept visible in this overload.
            Setup(info, false);
        }

        /// <summary>
        /// isClearEquip hides all equipment afterwards; otherwise the parts of the worn gear
        /// (info.equip) are left shown.
        /// </summary>
        public void Setup(CharacterSetupInfo info, bool isClearEquip)
        {
            bool isMale = info.gender == Gender.Male;
            // Names of the parts of worn equipment, which HideAll then leaves untouched. Matching
            // is by GameObject name across all groups, so any body part sharing a name with a worn
            // element also stays as it was.
            var worn = new HashSet<string>();
            if (!isClearEquip && ItemInfo.instance != null)
            {
                foreach (var id in info.equip)
                {
                    var it = ItemInfo.instance.GetItem(id);
                    worn.UnionWith(it.items);
                    worn.UnionWith(isMale ? it.itemsMale : it.itemsFemale);
                }
            }
            // Everything is hidden before the chosen parts are shown, so a part from an earlier
            // call stays active only if it is selected again or its name is in worn.
            HideAll(male, worn);
            HideAll(female, worn);
            HideAll(allGender, worn);

            var g = isMale ? male : female;
            Show(info.elements == Elements.Yes ? g.headAllElements : g.headNoElements, info.headType);
            Show(g.eyebrow, info.eyebrowType);
            if (info.facialHair == FacialHair.Yes)
            {
                Show(g.facialHair, info.facialHairType);
            }
            if (info.headCovering != HeadCovering.HeadCoverings_No_Hair)
            {
                Show(allGender.all_Hair, info.hairType);
            }
            // Any covering other than Base_Hair or No_FacialHair takes the No_Hair list.
            Show(info.headCovering == HeadCovering.HeadCoverings_Base_Hair ? allGender.headCoverings_Base_Hair
                : info.headCovering == HeadCovering.HeadCoverings_No_FacialHair ? allGender.headCoverings_No_FacialHair
                : allGender.headCoverings_No_Hair, info.headCoveringType);
            Show(g.torso, info.torso);
            // In every paired array index 0 is the right side and index 1 the left, so each needs
            // at least two entries.
            Show(g.arm_Upper_Right, info.armUpper[0]);
            Show(g.arm_Upper_Left, info.armUpper[1]);
            Show(g.arm_Lower_Right, info.armLower[0]);
            Show(g.arm_Lower_Left, info.armLower[1]);
            Show(g.hand_Right, info.hand[0]);
            Show(g.hand_Left, info.hand[1]);
            Show(g.hips, info.hips);
            Show(g.leg_Right, info.leg[0]);
            Show(g.leg_Left, info.leg[1]);
            Show(allGender.chest_Attachment, info.chest);
            Show(allGender.back_Attachment, info.back);
            Show(allGender.shoulder_Attachment_Right, info.shoulder[0]);
            Show(allGender.shoulder_Attachment_Left, info.shoulder[1]);
            Show(allGender.elbow_Attachment_Right, info.elbow[0]);
            Show(allGender.elbow_Attachment_Left, info.elbow[1]);
            Show(allGender.hips_Attachment, info.hipsAttachment);
            Show(allGender.knee_Attachement_Right, info.knee[0]);
            Show(allGender.knee_Attachement_Left, info.knee[1]);

            if (material != null)
            {
                // The skin enum's integer value indexes the four skin and hair palettes, so it
                // must be 0 to 3. Skin always takes entry 0 of its palette, while hair colour
                // indexes the matching hair palette; for example skinColor 2 with hairColor 3
                // gives blackSkin[0] and blackHair[3].
                int skin = (int)info.skinColor;
                material.SetColor("_Color_Skin", Pick(new[] { whiteSkin, brownSkin, blackSkin, elfSkin }[skin], 0));
                material.SetColor("_Color_Hair", Pick(new[] { whiteHair, brownHair, blackHair, elfHair }[skin], info.hairColor));
                material.SetColor("_Color_Primary", Pick(primary, info.primaryColor));
                material.SetColor("_Color_Secondary", Pick(secondary, info.secondaryColor));
                material.SetColor("_Color_Metal_Primary", Pick(metalPrimary, info.metalPrimaryColor));
                material.SetColor("_Color_Metal_Secondary", Pick(metalSecondary, info.metalSecondaryColor));
                material.SetColor("_Color_Leather_Primary", Pick(leatherPrimary, info.leatherPrimaryColor));
                material.SetColor("_Color_Leather_Secondary", Pick(leatherSecondary, info.leatherSecondaryColor));
                material.SetColor("_Color_BodyArt", Pick(bodyArt, info.bodyArtColor));
                material.SetFloat("_BodyArt_Amount", info.bodyArtAmount);
            }

            // This runs after the body parts are shown, and ShowElement matches by name, so a body
            // part named like an equipment element is hidden here too.
            if (isClearEquip && ItemInfo.instance != null)
            {
                foreach (var gr in ItemInfo.instance.groups)
                    ClearEquip(gr);
            }
        }

        private void HideAll(object groups, HashSet<string> keep)
        {
            foreach (FieldInfo f in groups.GetType().GetFields())
            {
                foreach (var go in (List<GameObject>)f.GetValue(groups))
                {
                    if (!keep.Contains(go.name))
                        go.SetActive(false);
                }
            }
        }

        private void Show(List<GameObject> list, int index)
        {
            // An out-of-range index, such as -1 or the list's count, shows nothing, which leaves
            // that slot with no part at all.
            if (index >= 0 && index < list.Count)
                list[index].SetActive(true);
        }

        private Color Pick(Color[] palette, int index)
        {
            // A null palette or an out-of-range index gives white instead of throwing.
            return palette != null && index >= 0 && index < palette.Length ? palette[index] : Color.white;
        }

        public void ShowElement(bool isShow, string id)
        {
            // Every direct child named id, at any depth (inactive parents too), is toggled.
            foreach (var item in GetComponentsInChildren<Transform>(true))
            {
                // Transform.Find looks only among direct children, and treats a '/' in id as a
                // path.
                var t = item.Find(id);
                if (t != null)
                    t.gameObject.SetActive(isShow);
            }
        }

        public GameObject GetPrefab(string id)
        {
            return HeroPartsLibrary.instance.GetPrefab(id);
        }

        public void ApplyAllEquip(CharacterSetupInfo info)
        {
            // Every group is cleared first; the equipped ids are then applied in order, so a later
            // item can hide an earlier one through its connectGroup or the connectItems of its
            // group. Each id.group must be present in ItemInfo.instance.groups.
            foreach (var gr in ItemInfo.instance.groups)
                ClearEquip(gr);
            foreach (var id in info.equip)
            {
                var gr = ItemInfo.instance.groups.Find(f => f.id == id.group);
                // Unlike Setup, this needs ItemInfo.instance to be set.
                ApplyEquip(gr.items[id.index], gr, info.gender == Gender.Male);
            }
        }

        public void ApplyEquip(ItemInfoItem item, ItemInfoGroup gr, bool isMale)
        {
            // Clears the group, its linked groups and linked items, then shows the shared parts
            // and the gender's own.
            ClearEquip(gr);
            foreach (var id in item.connectGroup)
                ClearEquip(ItemInfo.instance.groups.Find(f => f.id == id));
            foreach (var connectItemId in gr.connectItems)
                ClearItem(ItemInfo.instance.GetItem(connectItemId));
            foreach (var elem in item.items)
                ShowElement(true, elem);
            foreach (var elem in isMale ? item.itemsMale : item.itemsFemale)
                ShowElement(true, elem);
        }

        /// <summary>
        /// Hides the parts of every item in the group, in both gender variants.
        /// </summary>
        public void ClearEquip(ItemInfoGroup gr)
        {
            foreach (var item in gr.items)
                ClearItem(item);
        }

        private void ClearItem(ItemInfoItem it)
        {
            // Both gender variants are hidden, so switching gender leaves no stray parts.
            foreach (var list in new[] { it.items, it.itemsMale, it.itemsFemale })
            {
                foreach (var elem in list)
                    ShowElement(false, elem);
            }
        }
    }
}
