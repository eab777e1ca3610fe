/*
 * Shows the signed-in user's profile and learning statistics on three tab panels. Start fills the
 * profile texts from Global.User, opens the first tab and starts LoadUserData. LoadUserData first
 * submits the user's total statistics, then posts a load request and copies the reply's JSON
 * fields into the school, class and user fields below. ShowUserData turns those fields into the
 * two chart texts, a two-sector pie mesh and six horizontal bars. The tab handlers only swap
 * sprites and panel visibility, using tabIndex to skip the tab already open; the back button
 * leaves for the main scene.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

public class user : MonoBehaviour {

    public Image iAvatar;
    public Text tTitle;
    public Text tName;
    public Text tNick;
    public Text tGrain;
    public Text tSex;
    public Text tBirthday;
    public Text tSchool;
    public Text tContact;
    public Text tIntro;
    public Text tTeacher;
    public Button bBack;
    public Button bUser;
    public Button bChart1;
    public Button bChart2;
    public Text tChart1;
    public Text tChart2;
    /// <summary>
    /// Panels switched by the three tabs; after Start or any tab click exactly one of them is
    /// active.
    /// </summary>
    public GameObject pUser;
    public GameObject pChart1;
    public GameObject pChart2;
    /// <summary>
    /// Parent for the pie sectors that CreatePieChart builds.
    /// </summary>
    public GameObject pChart1Pie1;
    /// <summary>
    /// Bars whose RectTransform width ShowUserData sets; in each pair the 1 image shows valid
    /// seconds and the 2 image study seconds, for school, class and user in turn.
    /// </summary>
    public Image iBar1School1;
    public Image iBar1School2;
    public Image iBar1Class1;
    public Image iBar1Class2;
    public Image iBar1User1;
    public Image iBar1User2;

    /// <summary>
    /// Wait overlay fetched in Start; LoadUserData shows it and closes it on each early exit and at
    /// its normal end.
    /// </summary>
    ModalWaitting modalWaitting;

    /// <summary>
    /// Open tab: 0 user panel, 1 chart 1, 2 chart 2; its default 0 matches the state Start sets up.
    /// </summary>
    int tabIndex;
    
    /// <summary>
    /// Statistics copied from the load reply, each from the JSON key of the same name; school_id 0
    /// makes ShowUserData show the user's own figures alone.
    /// </summary>
    int school_id;
    int class_id;
    int school_valid_sec;
    int school_valid_white;
    int school_valid_yellow;
    int school_valid_green;
    int school_valid_blue;
    int school_study_sec;
    float school_assist_memory_value;
    float school_memory_index;
    int school_study_word;
    int school_complete_word;
    float school_effi;
    float school_focus;
    int class_valid_sec;
    int class_valid_white;
    int class_valid_yellow;
    int class_valid_green;
    int class_valid_blue;
    int class_study_sec;
    float class_assist_memory_value;
    float class_memory_index;
    int class_study_word;
    int class_complete_word;
    float class_effi;
    float class_focus;
    int valid_sec;
    int valid_white;
    int valid_yellow;
    int valid_green;
    int valid_blue;
    int study_sec;
    float assist_memory_value;
    float memory_index;
    int study_word;
    int complete_word;
    float effi;
    float focus;

    // Use this for initialization
    void Start()
    {
        modalWaitting = ModalWaitting.Instance();
        bBack.onClick.AddListener(OnBackClick);
        bUser.onClick.AddListener(OnUserClick);
        bChart1.onClick.AddListener(OnChart1Click);
        bChart2.onClick.AddListener(OnChart2Click);

        // Profile texts come straight from Global.User and do not wait for the network request.
        tTitle.text = Global.User.Level + " " + Global.User.Title;
        tName.text = Global.User.UserName;
        tNick.text = Global.User.NickName;
        tGrain.text = Global.User.Grains.ToString();
        // Sex code 1 shows the male label, 2 the female label, and any other value leaves the
        // field blank.
        if (Global.User.Sex == 1)
        {
            tSex.text = "男";
        }
        else if (Global.User.Sex == 2)
        {
            tSex.text = "女";
        }
        else
        {
            tSex.text = string.Empty;
        }
        tBirthday.text = Global.User.Birthday.Date.ToString("yyyy/MM/dd");
        tSchool.text = Global.User.Company;
        tContact.text = string.Empty;
        tIntro.text = Global.User.Intro;
        tTeacher.text = string.Empty;

        // Initial tab state: user tab highlighted and its panel shown, which is what tabIndex 0
        // describes.
        bUser.image.overrideSprite = Resources.Load<Sprite>("user/tabNormal");
        bChart1.image.overrideSprite = Resources.Load<Sprite>("user/tabDisable");
        bChart2.image.overrideSprite = Resources.Load<Sprite>("user/tabDisable");
        pUser.SetActive(true);
        pChart1.SetActive(false);
        pChart2.SetActive(false);
        // tChart1, tChart2, the pie and the bars are written only when this coroutine reaches
        // ShowUserData.
        StartCoroutine("LoadUserData");
    }

    //点击用户信息显示规则
    void OnUserClick()
    {
        // Clicking the tab that is already open does nothing, so the sprites are not reloaded; the
        // two chart tabs follow the same rule.
        if (tabIndex == 0)
        {
            return;
        }
        else
        {
            bUser.image.overrideSprite = Resources.Load<Sprite>("user/tabNormal");
            bChart1.image.overrideSprite = Resources.Load<Sprite>("user/tabDisable");
            bChart2.image.overrideSprite = Resources.Load<Sprite>("user/tabDisable");
            tabIndex = 0;
            pUser.SetActive(true);
            pChart1.SetActive(false);
            pChart2.SetActive(false);
        }
    }
    //点击图表1规则
    void OnChart1Click()
    {
        if (tabIndex == 1)
        {
            return;
        }
        else
        {
            bUser.image.overrideSprite = Resources.Load<Sprite>("user/tabDisable");
            bChart1.image.overrideSprite = Resources.Load<Sprite>("user/tabNormal");
            bChart2.image.overrideSprite = Resources.Load<Sprite>("user/tabDisable");
            tabIndex = 1;
            pUser.SetActive(false);
            pChart1.SetActive(true);
            pChart2.SetActive(false);
        }
    }
    //点击图表2规则
    void OnChart2Click()
    {
        if (tabIndex == 2)
        {
            return;
        }
        else
        {
            bUser.image.overrideSprite = Resources.Load<Sprite>("user/tabDisable");
            bChart1.image.overrideSprite = Resources.Load<Sprite>("user/tabDisable");
            bChart2.image.overrideSprite = Resources.Load<Sprite>("user/tabNormal");
            tabIndex = 2;
            pUser.SetActive(false);
            pChart1.SetActive(false);
            pChart2.SetActive(true);
        }
    }

    //显示用户数据
    private void ShowUserData()  
    {
        //如果没有学校信息
        if (school_id == 0)
        {
            // Counts are joined with a literal plus sign by string concatenation, so complete_word
            // 40 and study_word 25 display as 40 + 25, not 65.
            tChart1.text = "用户掌握的单词数：" + complete_word + "\n" +
                            "用户所学的全部单词数：" + complete_word + " + " + study_word +
                            "\n\n" +
                            "学习效率(平均每小时掌握单词数)\n" +
                            "用户的学习效率指数：" + effi;

            // Sector order: study_word first, complete_word second, each taking its own colour in
            // CreatePieChart.
            CreatePieChart(pChart1Pie1, study_word, complete_word);

            // Integer division truncates to whole minutes, so 119 seconds shows as 1.
            int valid_min = valid_sec / 60;
            int study_min = study_sec / 60;
            tChart2.text = "用户总有效时间(分钟)：" + valid_min + 
                            "\n\n" +
                            "用户总学习时间(分钟)：" + study_min +
                            "\n\n" +
                            "用户专注度(满值100)：" + focus +
                            "\n\n";

            // Bars scale to the larger of the two durations plus 20% headroom over a full width of
            // 447. For example, valid_sec 600 and study_sec 1000 give MaxSec 1200, so the widths
            // are 600/1200*447 = 223.5 and 1000/1200*447 = 372.5.
            int[] sec = { valid_sec, study_sec };
            int MaxSec = sec[0];
            for (int k = 1; k < sec.Length; k++)
            {
                if (sec[k] > MaxSec)
                {
                    MaxSec = sec[k];
                }
            }
            MaxSec = (int)(MaxSec * 1.2);

            float v = 0;
            // When both durations are zero, MaxSec stays 0 and the bars get width 0 rather than
            // dividing by zero.
            if (MaxSec != 0)
            {
                v = valid_sec / (float)MaxSec * 447;
            }

            float s = 0;
            if (MaxSec != 0)
            {
                s = study_sec / (float)MaxSec * 447;
            }

            // Without a school, the school and class bars collapse to zero width and only the
            // user's two bars show.
            iBar1School1.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 30);
            iBar1School2.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 30);
            iBar1Class1.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 30);
            iBar1Class2.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 30);
            iBar1User1.GetComponent<RectTransform>().sizeDelta = new Vector2(v, 30);
            iBar1User2.GetComponent<RectTransform>().sizeDelta = new Vector2(s, 30);
        }
        //如果有学校信息
        else
        {
            tChart1.text = "用户掌握的单词数：" + complete_word + "\n" +
                            "用户所学的全部单词数：" + complete_word + " + " + study_word +
                            "\n\n" +
                            "本班平均掌握的单词数：" + class_complete_word + "\n" +
                            "本班平均所学的全部单词数：" + class_complete_word + " + " + class_study_word +
                            "\n\n" +
                            "本校平均掌握的单词数：" + school_complete_word + "\n" +
                            "本校平均所学的全部单词数：" + school_complete_word + " + " + school_study_word +
                            "\n\n" +
                            "学习效率(平均每小时掌握单词数)\n" +
                            "用户的学习效率指数：" + effi +
                            "\n" +
                            "本班的平均学习效率指数：" + class_effi +
                            "\n" +
                            "本校平均的学习效率指数：" + school_effi;

            CreatePieChart(pChart1Pie1, study_word, complete_word);

            int valid_min = valid_sec / 60;
            int class_valid_min = class_valid_sec / 60;
            int school_valid_min = school_valid_sec / 60;
            int study_min = study_sec / 60;
            int class_study_min = class_study_sec / 60;
            int school_study_min = school_study_sec / 60;
            tChart2.text = "用户总有效时间(分钟)：" + valid_min +
                            "\n" +
                            "本班平均总有效时间(分钟)：" + class_valid_min +
                            "\n" +
                            "本校平均总有效时间(分钟)：" + school_valid_min +
                            "\n\n" +
                            "用户总学习时间(分钟)：" + study_min +
                            "\n" +
                            "本班平均学习时间(分钟)：" + class_study_min +
                            "\n" +
                            "本校平均学习时间(分钟)：" + school_study_min +
                            "\n\n" +
                            "用户专注度(满值100)：" + focus +
                            "\n" +
                            "本班平均专注度(满值100)：" + class_focus +
                            "\n" +
                            "本校平均专注度(满值100)：" + school_focus +
                            "\n\n";

            // All six durations share one scale, so the school, class and user bars can be
            // compared directly; the longest comes out at about 447/1.2, roughly 372.5 wide.
            int[] sec = { school_valid_sec, school_study_sec, class_valid_sec, class_study_sec, valid_sec, study_sec };
            int MaxSec = sec[0];
            for (int k = 1; k < sec.Length; k++)
            {
                if (sec[k] > MaxSec)
                {
                    MaxSec = sec[k];
                }
            }

            MaxSec = (int)(MaxSec * 1.2);

            float schoolvalidsec = 0;
            if (MaxSec != 0)
            {
                schoolvalidsec = school_valid_sec / (float)MaxSec * 447;
            }
            float schoolstudysec = 0;
            if (MaxSec != 0)
            {
                schoolstudysec = school_study_sec / (float)MaxSec * 447;
            }
            float classvalidsec = 0;
            if (MaxSec != 0)
            {
                classvalidsec = class_valid_sec / (float)MaxSec * 447;
            }
            float classstudysec = 0;
            if (MaxSec != 0)
            {
                classstudysec = class_study_sec / (float)MaxSec * 447;
            }
            float uservalidsec = 0;
            if (MaxSec != 0)
            {
                uservalidsec = valid_sec / (float)MaxSec * 447;
            }
            float userstudysec = 0;
            if (MaxSec != 0)
            {
                userstudysec = study_sec / (float)MaxSec * 447;
            }

            iBar1School1.GetComponent<RectTransform>().sizeDelta = new Vector2(schoolvalidsec, 30);
            iBar1School2.GetComponent<RectTransform>().sizeDelta = new Vector2(schoolstudysec, 30);
            iBar1Class1.GetComponent<RectTransform>().sizeDelta = new Vector2(classvalidsec, 30);
            iBar1Class2.GetComponent<RectTransform>().sizeDelta = new Vector2(classstudysec, 30);
            iBar1User1.GetComponent<RectTransform>().sizeDelta = new Vector2(uservalidsec, 30);
            iBar1User2.GetComponent<RectTransform>().sizeDelta = new Vector2(userstudysec, 30);
        }
    }

    //饼图
    private void CreatePieChart(GameObject panel, float value1, float value2, float radius = 140)
    {
        // Builds one mesh sector per value under panel, sized by its share of 360 degrees,
        // starting at 30 degrees and running clockwise with value1's sector first. Each call adds
        // two new Sector children; if both values are zero, nothing is built.
        Global.Log("CreatePieChart - value1 : " + value1 + " value2 : " + value2);
        if(value1 + value2 == 0)
        {
            return;
        }

        // angle is shared by both sectors: the first sector leaves it where it ended, so the
        // second starts there.
        float angle = 30 * Mathf.Deg2Rad;

        float total = value1 + value2;

        List<float> values = new List<float>();
        // For example, value1 30 and value2 90 give total 120 and sweeps of 90 and 270 degrees.
        values.Add(value1 / total * 360);
        values.Add(value2 / total * 360);

        List<Color> colors = new List<Color>();
        colors.Add(new Color(1f, 0.4509f, 0.2509f));
        colors.Add(new Color(0.2509f, 0.7254f, 1f));

        for (int i = 0; i < 2; ++i)
        {
            GameObject sector = new GameObject("Sector");
            RectTransform rt = sector.AddComponent<RectTransform>();
            rt.anchoredPosition3D = new Vector3(0, 0, -1);
            MeshFilter mf = sector.AddComponent<MeshFilter>();

            // Roughly one triangle per whole degree. The fraction is dropped here, but the step a
            // spreads the exact sweep over those triangles. A 90-degree sweep gives 90 triangles
            // and 92 vertices: the centre plus 91 rim points. A sweep under 1 degree gets no
            // triangles and leaves angle unchanged.
            int triangles = (int)values[i];
            Mesh mesh = new Mesh();
            Vector3[] vec = new Vector3[3 + triangles - 1];
            vec[0] = new Vector2(0, 0);

            // d is the sector's sweep in radians.
            float d = Mathf.Deg2Rad * values[i];
            float a = 0;

			// Guards the division when the sweep truncates to zero triangles.
			if (triangles != 0) {
				a = d / triangles;
			}

            for (int j = 1; j < vec.Length; j++)
            {
                vec[j] = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0);
                // Subtracting the step moves clockwise, which keeps the triangle winding facing
                // the camera; the last rim vertex keeps its angle, where the next sector starts.
                if (j < vec.Length - 1) angle -= a;
            }

            // Fan triangulation: triangle k is the centre, rim point k and rim point k+1, so
            // neighbouring triangles share a rim vertex.
            int[] tri = new int[triangles * 3];
            int rimVertex = 1;
            for (int m = 0; m < tri.Length; m += 3)
            {
                tri[m] = 0;
                tri[m + 1] = rimVertex;
                tri[m + 2] = rimVertex + 1;
                ++rimVertex;
            }
            mesh.vertices = vec;
            mesh.triangles = tri;

            // UVs copy the vertex x and y unchanged, so they span plus or minus radius rather than
            // 0 to 1.
            Vector2[] uv = new Vector2[vec.Length];
            for (int j = 0; j < uv.Length; ++j)
            {
                uv[j] = new Vector2(vec[j].x, vec[j].y);
            }
            mesh.uv = uv;

            mf.mesh = mesh;
            MeshRenderer mr = sector.AddComponent<MeshRenderer>();
            // Reading mr.material gives this renderer its own material instance, so each sector
            // keeps its own colour.
            mr.material.shader = Shader.Find("UI/Default");
            mr.material.color = colors[i];
            // worldPositionStays false keeps the local anchored position, including z -1, relative
            // to panel.
            sector.GetComponent<RectTransform>().SetParent(panel.GetComponent<RectTransform>(), false);
        }
    }

    //加载信息
    IEnumerator LoadUserData()
    {
        // Two requests run in sequence: the statistics save, then the load. A failed or rejected
        // save is only logged, and loading goes on. A failed load closes the overlay and stops
        // before ShowUserData.
        modalWaitting.Show(string.Empty);
        
        WWW www = Global.SaveUserTotalStatistic();
        yield return www;

        // Check for an error
        if (!string.IsNullOrEmpty(www.error))
        {
			Global.Log(www.error);
        }
        
        // A reply that does not parse counts as error 1.
        JSONNode SaveJson = JSON.Parse(www.text.Trim());
        int error = SaveJson == null ? 1 : SaveJson["error"].AsInt;
        if (error != 0)
        {
            Global.Log("SaveUserTotalStatistic error - " + www.text.Trim());
        }

        // Load request body is act, user id and password, posted to userdata.php on Global.Server.
        JSONStr jsonStr = new JSONStr();
        jsonStr.Add("act", "load");
        jsonStr.Add("id",Global.User.UserId.ToString());
        jsonStr.Add("pwd", Global.User.PassWord);
        string url = Global.Server + "userdata.php";

		Global.Log("LoadUserData:" + url);

        www = AppData.POST(url, jsonStr);
        yield return www;

        // Check for an error
        if (!string.IsNullOrEmpty(www.error))
        {
            modalWaitting.ClosePanel();
            yield break;
        }

		Global.Log("LoadUserData return : " + www.text.Trim());

        // An empty reply ends the coroutine before any parsing.
        if(www.text.Trim() == string.Empty || www.text == null)
        {
            modalWaitting.ClosePanel();
            yield break;
        }
        JSONNode userDataJson = JSON.Parse(www.text.Trim());

        // Any nonzero error, or a body that does not parse, stops here without touching the
        // statistic fields.
        error = userDataJson == null ? 1 : userDataJson["error"].AsInt;
        if (error != 0)
        {
            modalWaitting.ClosePanel();
            yield break;
        }
        // If reading fails part way, the fields read so far keep their new values and the rest
        // stay as they were. ShowUserData still runs on that mix after the error is logged.
        try
        {
            school_id = userDataJson["school_id"].AsInt;
            class_id = userDataJson["class_id"].AsInt;
            school_valid_sec = userDataJson["school_valid_sec"].AsInt;
            school_valid_white = userDataJson["school_valid_white"].AsInt;
            school_valid_yellow = userDataJson["school_valid_yellow"].AsInt;
            school_valid_green = userDataJson["school_valid_green"].AsInt;
            school_valid_blue = userDataJson["school_valid_blue"].AsInt;
            school_study_sec = userDataJson["school_study_sec"].AsInt;
            school_assist_memory_value = userDataJson["school_assist_memory_value"].AsFloat;
            school_memory_index = userDataJson["school_memory_index"].AsFloat;
            school_study_word = userDataJson["school_study_word"].AsInt;
            school_complete_word = userDataJson["school_complete_word"].AsInt;
            school_effi = userDataJson["school_effi"].AsFloat;
            school_focus = userDataJson["school_focus"].AsFloat;
            class_valid_sec = userDataJson["class_valid_sec"].AsInt;
            class_valid_white = userDataJson["class_valid_white"].AsInt;
            class_valid_yellow = userDataJson["class_valid_yellow"].AsInt;
            class_valid_green = userDataJson["class_valid_green"].AsInt;
            class_valid_blue = userDataJson["class_valid_blue"].AsInt;
            class_study_sec = userDataJson["class_study_sec"].AsInt;
            class_assist_memory_value = userDataJson["class_assist_memory_value"].AsFloat;
            class_memory_index = userDataJson["class_memory_index"].AsFloat;
            class_study_word = userDataJson["class_study_word"].AsInt;
            class_complete_word = userDataJson["class_complete_word"].AsInt;
            class_effi = userDataJson["class_effi"].AsFloat;
            class_focus = userDataJson["class_focus"].AsFloat;
            valid_sec = userDataJson["valid_sec"].AsInt;
            valid_white = userDataJson["valid_white"].AsInt;
            valid_yellow = userDataJson["valid_yellow"].AsInt;
            valid_green = userDataJson["valid_green"].AsInt;
            valid_blue = userDataJson["valid_blue"].AsInt;
            study_sec = userDataJson["study_sec"].AsInt;
            assist_memory_value = userDataJson["assist_memory_value"].AsFloat;
            memory_index = userDataJson["memory_index"].AsFloat;
            study_word = userDataJson["study_word"].AsInt;
            complete_word = userDataJson["complete_word"].AsInt;
            effi = userDataJson["effi"].AsFloat;
            focus = userDataJson["focus"].AsFloat;
        }
        catch(Exception ex)
        {
            Global.Error("LoadUserData exception:" + ex);
        }
        
        ShowUserData();

        modalWaitting.ClosePanel();
    }

    //返回键规则
    void OnBackClick()
    {
        // Leaves for the scene named main.
        Application.LoadLevel("main");
    }


}
