/*
 * Defines a character's option enums and two serializable holders of part lists: one per gender
 * and one shared by both. Every list starts empty, so reading one never meets null before it is
 * filled. The list field names matter beyond this file: Scenes makes a container and part names
 * from each field name by reflection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PsychoticLab
{
    /// <summary>
    /// Two values, so a gender fits the two per-gender part holders.
    /// </summary>
    public enum Gender { Male, Female }
    /// <summary>
    /// Four skin choices; Elf is listed with the others.
    /// </summary>
    public enum SkinColor { White, Brown, Black, Elf }
    // Yes (the default) is the full head, as worn without a helmet.
    public enum Elements { Yes, No }
    /// <summary>
    /// Yes comes first, so it is the default.
    /// </summary>
    public enum FacialHair { Yes, No }
    /// <summary>
    /// Each value matches a headCoverings_ list below with the first letter raised.
    /// </summary>
    public enum HeadCovering { HeadCoverings_Base_Hair, HeadCoverings_No_FacialHair, HeadCoverings_No_Hair }

    /// <summary>
    /// Body parts of one gender. CharacterRandomizer fills each list from the container named
    /// like the field.
    /// </summary>
    [System.Serializable]
    public class CharacterObjectGroups
    {
        /// <summary>
        /// The full head and the head without elements are kept apart, matching the two values of
        /// Elements.
        /// </summary>
        public List<GameObject> headAllElements = new List<GameObject>();
        public List<GameObject> headNoElements = new List<GameObject>();
        public List<GameObject> eyebrow = new List<GameObject>();
        /// <summary>
        /// Kept separate from the head so FacialHair can switch it on its own.
        /// </summary>
        public List<GameObject> facialHair = new List<GameObject>();
        public List<GameObject> torso = new List<GameObject>();
        public List<GameObject> arm_Upper_Right = new List<GameObject>();
        public List<GameObject> arm_Upper_Left = new List<GameObject>();
        public List<GameObject> arm_Lower_Right = new List<GameObject>();
        public List<GameObject> arm_Lower_Left = new List<GameObject>();
        public List<GameObject> hand_Right = new List<GameObject>();
        public List<GameObject> hand_Left = new List<GameObject>();
        public List<GameObject> hips = new List<GameObject>();
        public List<GameObject> leg_Right = new List<GameObject>();
        public List<GameObject> leg_Left = new List<GameObject>();
    }

    /// <summary>
    /// Parts shared by both genders: hair, head coverings and attachments.
    /// </summary>
    [System.Serializable]
    public class CharacterObjectListsAllGender
    {
        public List<GameObject> all_Hair = new List<GameObject>();
        /// <summary>
        /// These three lists match the three HeadCovering values.
        /// </summary>
        public List<GameObject> headCoverings_Base_Hair = new List<GameObject>();
        public List<GameObject> headCoverings_No_FacialHair = new List<GameObject>();
        public List<GameObject> headCoverings_No_Hair = new List<GameObject>();
        public List<GameObject> chest_Attachment = new List<GameObject>();
        public List<GameObject> back_Attachment = new List<GameObject>();
        public List<GameObject> shoulder_Attachment_Right = new List<GameObject>();
        public List<GameObject> shoulder_Attachment_Left = new List<GameObject>();
        public List<GameObject> elbow_Attachment_Right = new List<GameObject>();
        public List<GameObject> elbow_Attachment_Left = new List<GameObject>();
        public List<GameObject> hips_Attachment = new List<GameObject>();
        /// <summary>
        /// Containers and parts made by Scenes take this field name exactly as written.
        /// </summary>
        public List<GameObject> knee_Attachement_Right = new List<GameObject>();
        public List<GameObject> knee_Attachement_Left = new List<GameObject>();
    }
}
