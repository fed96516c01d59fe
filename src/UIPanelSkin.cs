/*
 * Runs a paged character-creation wizard. Page 0 is the start page. Pages 1 to 4 each list one
 * appearance group (head, hair, facial hair, eyebrows) as UIItemSkin cells. Clicking a cell writes
 * its index into characterSetup.info and reapplies the whole setup through the randomizer. If a
 * saved "unit_info1" JSON exists at Start, the wizard loads it, applies it, and hides itself in
 * favour of the equip panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelSkin : MonoBehaviour
{
    public CharacterSetup characterSetup;
    public PsychoticLab.CharacterRandomizer characterRandomizer;
    public List<Button> groupButtons;
    public List<GameObject> prefabItem;
    public List<Transform> rootItems;
    public List<RectTransform> rootRect;
    public List<GameObject> pages;
    List<GameObject> items = new List<GameObject>();
    int curPage;
    public MenuCamera menuCamera;
    public List<Transform> cameraPos;
    public GameObject panelEquip;
    public GameObject buttonStart;

    // Start is called before the first frame update
    void Start()
    {
        // prefabItem entries are templates, so they are hidden. Copies made in OnGroup are
        // activated one by one.
        for (int i = 0; i < prefabItem.Count; i++)
        {
            prefabItem[i].SetActive(false);
        }
        // SetPage runs first so the start page and camera are set up even when saved data then
        // hides the panel.
        SetPage();
        menuCamera.SetTarget(cameraPos[0]);
        string str = PlayerPrefs.GetString("unit_info1");
        if(!string.IsNullOrEmpty(str))
        {
            Debug.Log("Load info = " + str);
            // Saved data replaces characterSetup.info completely. Setup and ApplyAllEquip then
            // rebuild the look and equipment from it.
            characterSetup.info = JsonUtility.FromJson<CharacterSetupInfo>(str);
            characterRandomizer.Setup(characterSetup.info, true);
            characterRandomizer.ApplyAllEquip(characterSetup.info);
            characterSetup.UpdateInfo();
            gameObject.SetActive(false);
            panelEquip.SetActive(true);
            buttonStart.SetActive(true);
            CameraDefault();
        }
        // This runs whether or not saved data was found, so the menu shows stats from whichever
        // info is current.
        MenuScene.instance.UpdateParam(characterSetup.info.GetHP(), characterSetup.info.GetDamage());        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Reset()
    {
        for (int i = 0; i < groupButtons.Count; i++)
        {
            groupButtons[i].GetComponent<Image>().color = Color.white;
        }
        foreach (GameObject go in items)
        {
            Destroy(go);
        }
        items.Clear();
    }

    public void OnGroup(int index)
    {
        for (int i = 0; i < groupButtons.Count; i++)
        {
            // Only the chosen group's button turns green.
            groupButtons[i].GetComponent<Image>().color = i == index ? Color.green : Color.white;
        }
        foreach (GameObject go in items)
        {
            Destroy(go);
        }
        items.Clear();
        var characterObjects = characterSetup.GetCharacterObjectGroups();
        List<GameObject> all = new List<GameObject>();
        
        // Index 0 is head, 1 hair, 2 facial hair, 3 eyebrows. Any other index leaves the list
        // empty, so no cells are made.
        if(index == 0)
        {
            all = characterObjects.headAllElements;
        }
        else if (index == 1)
        {
            all = characterRandomizer.allGender.all_Hair;
        }
        else if (index == 2)
        {
            all = characterObjects.facialHair;
        }
        else if (index == 3)
        {
            all = characterObjects.eyebrow;
        }

        for (int i = 0; i < all.Count; i++)
        {
            // Cells use the template, parent and viewport of the current page. This is why SetPage
            // calls OnGroup only after curPage is set.
            GameObject go = Instantiate(prefabItem[curPage]);
            go.transform.SetParent(rootItems[curPage], false);
            go.GetComponent<UIItemSkin>().Init(this, rootRect[curPage], index, i, all[i].name);
            go.SetActive(true);
            items.Add(go);
        }
    }

    public void SelectItem(int groupIndex, int index)
    {
        if(groupIndex == 0)
        {
            characterSetup.info.headType = index;
        }
        else if (groupIndex == 1)
        {
            // Hair and facial-hair picks also set headCovering to HeadCoverings_No_FacialHair.
            characterSetup.info.headCovering = PsychoticLab.HeadCovering.HeadCoverings_No_FacialHair;
            characterSetup.info.hairType = index;
        }
        else if (groupIndex == 2)
        {
            characterSetup.info.headCovering = PsychoticLab.HeadCovering.HeadCoverings_No_FacialHair;
            characterSetup.info.facialHairType = index;
        }
        else if (groupIndex == 3)
        {
            characterSetup.info.eyebrowType = index;
        }
        // Setup reapplies the whole info, not just the field that changed.
        characterRandomizer.Setup(characterSetup.info, true);
    }

    public void OnNext()
    {
        curPage++;
        // Female characters skip page 3, the facial-hair page. For example, page 2 goes to 3 and
        // then 4, the eyebrows page.
        if(characterSetup.info.gender == PsychoticLab.Gender.Female && curPage == 3)
        {
            curPage++;
        }
        SetPage();
    }

    void SetPage()
    {
        for (int i = 0; i < pages.Count; i++)
        {
            // Only the page at curPage is shown.
            pages[i].SetActive(curPage == i);
        }
        // Page n lists group n - 1, so pages 1 to 4 show head, hair, facial hair and eyebrows.
        if(curPage == 1)
        {
            OnGroup(0);
        }
        if (curPage == 2)
        {
            OnGroup(1);
        }
        if (curPage == 3)
        {
            OnGroup(2);
        }
        if (curPage == 4)
        {
            OnGroup(3);
        }
        // Page 0 uses the first camera point, and every other page uses the second.
        if(curPage == 0)
        {
            menuCamera.SetTarget(cameraPos[0]);
        }
        else
        {
            menuCamera.SetTarget(cameraPos[1]);
        }
    }

    public void OnPrev()
    {
        // Page 0 is the lower limit.
        if(curPage > 0)
        {
            curPage--;
        }
        // This mirrors OnNext. A female character on page 4 steps back to 3, then 2.
        if (characterSetup.info.gender == PsychoticLab.Gender.Female && curPage == 3)
        {
            curPage--;
        }
        SetPage();
    }

    public void CameraDefault()
    {
        menuCamera.SetTarget(cameraPos[0]);
    }
}
