/*
 * Builds the dinosaur collection screen. On load it plays the menu music, reveals each stage whose
 * dinosaur has a stored unlock count above zero, and scrolls the chapter strip to the saved
 * chapter. Arrow buttons move between chapter pages through the centering component. A stage tap
 * fills the info popup with that dinosaur's picture and a language-specific description. Escape
 * toggles a pause popup that can return to the Title scene. The chapter field is a 1-based page
 * index shared by Awake and the arrow handler.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class CollectionScene : MonoBehaviour
{
    public UIGrid grid;
    public UICenterOnChild center;
    public UIScrollView sv;
    int chapter;
    public GameObject showInfoPopUp;
    private static UIPopup.OnYesClick okClick;
    private static UIPopup.OnCloseClick cancelClick;
    private static Dictionary<string, int> intent;

    void Awake()
    {
        GameManager.Instance.Bg_sound(Resources.Load("Sounds/menu_bgm", typeof(AudioClip)) as AudioClip);
        makeChapterLayer();
        chapter = EncryptedPlayerPrefs.GetInt("CurrentChaper", 1);
        // Each chapter page is 450 units wide, so chapter 3 moves the view to x = -900. The
        // panel's clip offset is then shifted by +900 so the clipped area moves with the content
        // and that page stays visible.
        sv.transform.localPosition = new Vector3(-450 * (chapter - 1), sv.transform.localPosition.y, 0f);
        Vector2 off = sv.GetComponent<UIPanel>().clipOffset;
        off.x = 450 * (chapter - 1);
        sv.GetComponent<UIPanel>().clipOffset = off;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The popup is found by the name given to it below, so a second Escape press closes it
            // and resumes time and music instead of opening another one.
            if (GameObject.Find("gotoPreviousPopUp") != null)
            {
                Time.timeScale = 1.0f;
                GameManager.Instance.BgAudio.Play();
                Destroy(GameObject.Find("gotoPreviousPopUp"));
            }
            else
            {
                // A time scale of zero pauses the scene while the popup is up.
                Time.timeScale = 0.0f;
                GameManager.Instance.BgAudio.Pause();
                GameObject pref = Instantiate(Resources.Load("Prefabs/YesNoPopUp")) as GameObject;
                pref.name = "gotoPreviousPopUp";
                // The prefab's local position is read before reparenting because assigning a
                // parent keeps the world position and would change the local one.
                Vector3 pos = pref.transform.localPosition;
                pref.transform.parent = Camera.main.transform;
                pref.transform.localScale = Vector3.one;
                pref.transform.localPosition = pos;
                UIPopup popup = pref.GetComponent<UIPopup>();
                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    pref.transform.Find("Child/Label").GetComponent<UILabel>().text = "이전 화면으로 갈까요?";
                }
                else
                {
                    pref.transform.Find("Child/Label").GetComponent<UILabel>().text = "Do you want to go back to the previous scene?";
                }
                popup.OnYesCallback = delegate(GameObject g)
                {
                    // Time scale survives a scene load, so it is set back to 1 before going to
                    // Title.
                    Time.timeScale = 1.0f;
                    SceneManager.LoadScene("Title");
                };
                popup.OnCloseCallback = delegate(GameObject g)
                {
                    GameManager.Instance.BgAudio.Play();
                    Time.timeScale = 1.0f;
                };
                popup.objectdestoy = true;
            }
        }
    }

    /// <summary>
    /// Chapters 1 to 4 each hold nine stages and chapter 5 holds a single one. A stage is revealed
    /// only when its stored count under dino{chapter}-{stage} is above zero; otherwise the page
    /// keeps its default look.
    /// </summary>
    void makeChapterLayer()
    {
        for (int i = 1; i < 6; i++)
        {
            if (i < 5)
            {
                for (int k = 0; k < 9; k++)
                {
                    int unlock = EncryptedPlayerPrefs.GetInt(string.Format("dino{0}-{1}", i, k + 1), 0);

                    if (unlock > 0)
                    {
                        // This path must match the hierarchy chapterN/grid/stageM that StageClick
                        // later parses by name.
                        Transform stage = grid.transform.Find(string.Format("chapter{0}/grid/stage{1}", i, k + 1));
                        stage.Find("bg").gameObject.SetActive(false);
                        UI2DSprite dino = SpongeUtils.getChildGameObject(stage, "dino", true).GetComponent<UI2DSprite>();
                        dino.gameObject.SetActive(true);
                        // Both numbers are zero-padded, so chapter 2 stage 7 loads dino/dino0207.
                        dino.sprite2D = Resources.Load(string.Format("dino/dino{0:00}{1:00}", i, k + 1), typeof(Sprite)) as Sprite;
                        dino.MakePixelPerfect();
                        // After the sprite returns to native size, its longer side is fitted to
                        // 136 and the aspect ratio is kept: 200x100 becomes 136x68, and 100x200
                        // becomes 68x136.
                        if (dino.width > dino.height)
                        {
                            float ratio = (float)dino.height / dino.width;
                            dino.width = 136;
                            dino.height = (int)(136f * ratio);
                        }
                        else
                        {
                            float ratio = (float)dino.width / dino.height;
                            dino.height = 136;
                            dino.width = (int)(136f * ratio);
                        }
                        UILabel number = dino.transform.Find("opennum").GetComponent<UILabel>();
                        number.text = unlock.ToString();
                    }

                }
            }
            else
            {
                int unlock = EncryptedPlayerPrefs.GetInt(string.Format("dino{0}-{1}", i, 1), 0);

                if (unlock > 0)
                {
                    Transform stage = grid.transform.Find(string.Format("chapter{0}/grid/stage{1}", i, 1));
                    stage.Find("bg").gameObject.SetActive(false);
                    UI2DSprite dino = SpongeUtils.getChildGameObject(stage, "dino", true).GetComponent<UI2DSprite>();
                    dino.gameObject.SetActive(true);
                    dino.sprite2D = Resources.Load(string.Format("dino/dino{0:00}{1:00}", i, 1), typeof(Sprite)) as Sprite;
                    dino.MakePixelPerfect();
                    // The single chapter 5 stage uses the same fit with a 200 box.
                    if (dino.width > dino.height)
                    {
                        float ratio = (float)dino.height / dino.width;
                        dino.width = 200;
                        dino.height = (int)(200f * ratio);
                    }
                    else
                    {
                        float ratio = (float)dino.width / dino.height;
                        dino.height = 200;
                        dino.width = (int)(200f * ratio);
                    }
                    UILabel number = dino.transform.Find("opennum").GetComponent<UILabel>();
                    number.text = unlock.ToString();
                }
            }

        }
    }

    /// <summary>
    /// Frees unused assets and forces a garbage collection before loading the Chapter scene.
    /// </summary>
    void chapterClick(GameObject gg)
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        SceneManager.LoadScene("Chapter");
    }

    /// <summary>
    /// The button's object name picks the direction, and chapter is clamped to 1 through the number
    /// of pages under the grid. Any other name simply recenters on the current page, at child index
    /// chapter - 1.
    /// </summary>
    void OnArrowClick(GameObject obj)
    {
        switch (obj.name)
        {
            case "next":
                chapter++;
                if (chapter > grid.transform.childCount)
                    chapter = grid.transform.childCount;
                break;
            case "back":
                chapter--;
                if (chapter < 1)
                    chapter = 1;
                break;
        }
        center.CenterOn(grid.transform.GetChild(chapter - 1));
    }    

    void StageClick(GameObject g)
    {
        // Chapter and stage come from object names. The tapped object sits under stageM, whose
        // grandparent is chapterN, so Substring(7) of chapter3 gives 3 and Substring(5) of stage4
        // gives 4. The local chapter hides the field.
        string chapterName = g.transform.parent.parent.parent.gameObject.name;
        int chapter = int.Parse(chapterName.Substring(7));
        string stageName = g.transform.parent.gameObject.name;
        int stage = int.Parse(stageName.Substring(5));

        showInfoPopUp.SetActive(true);
        UI2DSprite dino = showInfoPopUp.transform.Find("Bg/dino").GetComponent<UI2DSprite>();
        dino.sprite2D = Resources.Load(string.Format("dino/dino{0:00}{1:00}", chapter, stage), typeof(Sprite)) as Sprite;
        dino.MakePixelPerfect();
        // Only sprites wider than their height by more than 50 are fitted to width 350; all others
        // get height 300. For example, 400x300 becomes 350x262, while 330x300 takes the height
        // branch and stays 330x300.
        if (dino.width > dino.height+50)
        {
            float ratio = (float)dino.height / dino.width;
            dino.width = 350;
            dino.height = (int)(350f * ratio);
        }
        else
        {
            float ratio = (float)dino.width / dino.height;
            dino.height = 300;
            dino.width = (int)(300f * ratio);
        }
        // The description sprite is a child of this one, so it inherits this unit scale.
        dino.transform.localScale = Vector3.one;

        string descPath;
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            descPath = string.Format("dinotext/dino{0:00}{1:00}ex_kr", chapter, stage);
        }
        else
        {
            descPath = string.Format("dinotext/dino{0:00}{1:00}ex", chapter, stage);
        }
        UI2DSprite dinodesc = dino.transform.Find("dinodesc").GetComponent<UI2DSprite>();
        dinodesc.sprite2D = Resources.Load(descPath, typeof(Sprite)) as Sprite;
        dinodesc.MakePixelPerfect();
        // Y scale starts at 0 and grows to 0.8 over 0.4 seconds after a 0.4 second delay. OutBack
        // overshoots briefly before settling.
        dinodesc.transform.localScale = new Vector3(0.8f, 0f, 1f);
        dinodesc.transform.DOScaleY(0.8f, 0.4f).SetDelay(0.4f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Maps chapters 2 to 5 to 4, 12, 20 and 36, and returns 0 for chapter 1 or any other value.
    /// </summary>
    int getunlockCount(int chapter)
    {
        int unlockCount = 0;
        switch (chapter)
        {
            case 2: unlockCount = 4; break;
            case 3: unlockCount = 12; break;
            case 4: unlockCount = 20; break;
            case 5: unlockCount = 36; break;
        }
        return unlockCount;
    }
}
