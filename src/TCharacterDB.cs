/*
 * Keeps a registry of loaded character models and of the characters made from them. addModel
 * starts a coroutine that loads a model through the TLoadModels component and then reads that
 * model's XML property file into a ModelDB. The XML supplies bobmary parameters, bone names and
 * flags, command animations, blend shapes, blinks and expression bone positions, and the ModelDB
 * joins modeldb only if a model object came back. addCharacter instantiates a registered model's
 * prefab and keeps its GameObject, TCharacter and name in three parallel lists that share one
 * index, with numchar as their count. Delete and deleteAllCharacters destroy those objects and
 * keep the lists aligned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using UnityEngine;

/// <summary>
/// キャラクターをデータベースで保持、管理クラス
/// </summary>
[RequireComponent(typeof (TLoadModels))]
public class TCharacterDB : MonoBehaviour
{
    /// <summary>
    /// Character names, parallel to characterobject and characterinstance, so index i in all three
    /// lists is the same character.
    /// </summary>
    [HideInInspector]
    List<string>            cname;              //キャラクター名
    List<GameObject>        characterobject;    //キャラクター実体のGameObject配列
    List<TCharacter>        characterinstance;  //キャラクター実体のクラス（TCharacter）が格納された配列
    public List<ModelDB>    modeldb;            //モデルデータが格納された配列
    public TLoadModels      m_loadModels;       //モデルロード用
    /// <summary>
    /// Kept equal to the length of the three character lists: addCharacter uses it as the new
    /// entry's index, and getCharacterByname uses it as its loop bound.
    /// </summary>
    [HideInInspector]
    public int      numchar = 0;    //表示しているキャラクター数
    [HideInInspector]
    public int      nummodel = 0;   //登録されてるモデル数

    /// <summary>
    /// These temp fields carry one load's model object, ModelDB under construction, resolved path
    /// and file type from one step of addModel_ to the next.
    /// </summary>
    private GameObject      tempModelObject = null;
    private ModelDB         tempmodel;
    private string          tempfilepath;
    private TFILE_TYPE      tempfiletype;

    private XmlDocument     xmlDoc = null;                  //ロードしたXMLファイルのコンテンツ
    private XmlNodeList     temp_nodeListtext;
    private XmlNodeList     nodeListtext;                   //テキスト分解した結果を格納
    private int             boneCount;
    /// <summary>
    /// Raised by addModel and lowered when addModel_ finishes; setAddModelAsync can also set it
    /// directly.
    /// </summary>
    [HideInInspector]
    public bool             loadWait;
    private bool            loadStatus = false;     //キャラクター追加などの外部アセットを読み込んだ際の失敗、成功を判断
    /// <summary>
    /// Errors gathered during the current model load; addModel_ empties the list when a load
    /// starts, and a non-empty list skips XML parsing.
    /// </summary>
    private System.Collections.ArrayList            errors = null;

    /// <summary>
    /// Layer given to characters made by addCharacter; a value equal to layer 0's name leaves their
    /// layers unchanged.
    /// </summary>
    private string _layername = "Default";
    
    void Awake()
    {
        initialize();
    }
    
    //キャラクターデータベースの初期化
    public void initialize()
    {
        cname = new List<string>();
        characterobject = new List<GameObject>();
        characterinstance = new List<TCharacter>();
        modeldb = new List<ModelDB>();
        
        this.errors = new System.Collections.ArrayList();
        
        // AddComponent adds a new TLoadModels on each call to initialize, and m_loadModels points
        // to the newest one.
        m_loadModels = gameObject.AddComponent<TLoadModels>();
        
        loadWait = false;
        loadStatus = false;
        
        tempfilepath = string.Empty;
    }
    	
    // モデル全削除
    public void deleteAllModels()
    {
        // Only the model registry is emptied; characters already built from these models stay in
        // place.
        modeldb.Clear();
    }

    //キャラクターを全て削除
    public void deleteAllCharacters()
    {
        foreach (GameObject i in characterobject)
        {
            if (i != null)
            {
                if (i.transform.parent.gameObject != null)
                {
                    GameObject.Destroy(i.transform.parent.gameObject);
                }
                GameObject.Destroy(i);
            }
        }
        // delete() runs after the objects are queued for destruction; Unity's Destroy takes effect
        // at the end of the frame, so the TCharacter components are still reachable here.
        for (int i = 0; i < characterinstance.Count; i++)
        {
            if(characterinstance[i] != null)
            {
                characterinstance[i].delete();
            }
        }
        // The three parallel lists are cleared together and numchar is reset, so ids start again
        // from zero.
        characterobject.Clear();
        characterinstance.Clear();
        cname.Clear();
        numchar = 0;
        nummodel = 0;
    }

    //キャラクター削除
    public void Delete(string name)
    {
        // The loop does not stop on a match, so with duplicate names the last matching character
        // is the one removed.
        int id = -1;
        for (int i = 0; i < cname.Count; i++)
        {
            if (cname[i] == name)
            {
                id = i;
            }
        }
        if (id != -1)
        {
            if (characterobject[id].transform.parent.gameObject != null)
            {
                GameObject.Destroy(characterobject[id].transform.parent.gameObject);
            }
            GameObject.Destroy(characterobject[id]);
            // Entries are nulled and then removed at the same index in all three lists, and
            // numchar goes down by one, so later characters shift down one place and their ids
            // change.
            characterobject[id] = null;
            characterinstance[id].delete();
            characterinstance[id] = null;
            characterinstance.RemoveAt(id);
            characterobject.RemoveAt(id);
            cname.RemoveAt(id);

            numchar--;
        }
    }

    //名前で指定されたキャラクターのTCharacterクラスを返す
    public TCharacter getCharacterByname(string tname)
    {
        // Loops up to numchar, which matches the list length; the first character with the name
        // wins, and null means there is none.
        for(int i=0; i < numchar; i++)
        {
            if (cname[i] == tname)
            {
                return characterinstance[i];
            }
        }

        return null;
    }

    //配列番号で指定されたキャラクターのTCharacterクラスを返す
    public TCharacter getCharacterByid(int id)
    {
        // id is the position in the lists, in order of addition and shifted down by each earlier
        // Delete; an id out of range throws ArgumentOutOfRangeException from the List indexer.
        return characterinstance[id];
    }

    //名前で指定されたモデルデータを返す
    public ModelDB? getModelByname(string tname)
    {
        // Returns the first registered model with the name; with none it returns null, which
        // addCharacter checks before building.
        for(int i=0; i < modeldb.Count; i++)
        {
            if (modeldb[i].name == tname)
            {
                return modeldb[i];
            }
        }

        return null;
    }

    //キャラクターの数を返す
    public int GetNumberOfCharacters()
    {
        return numchar;
    }

    /// <summary>
    /// Sets or clears the same wait flag that addModel raises and addModel_ lowers.
    /// </summary>
    public void setAddModelAsync(bool wait)
    {
        loadWait = wait;
    }

    public bool getAddModelAsync()
    {
        return loadWait;
    }

    public bool getStatusAddModel()
    {
        // True while a model loads, so a waiting script holds until the load is over; then true
        // only if it succeeded (addModel_ sets it from the model it got, which a loader error
        // leaves null).
        return loadStatus;
    }

    private IEnumerator LoadModelFromAssetBundle_core(string modelname, string url)
    {
        // The path is handed over as ANOTHER, but addModel_ reads the path and type back from the
        // loader afterwards, and that type is what picks the XML source.
        tempfiletype = TFILE_TYPE.ANOTHER;
        m_loadModels.SetPath(url, tempfiletype, modelname, E_MODELTYPE.character);
        yield return StartCoroutine(m_loadModels.LoadModel());
        // Null when the loader produced nothing; addModel_ registers the model only if this is
        // set.
        tempModelObject = m_loadModels.GetModel();
        yield return null;
    }

    private IEnumerator LoadCharacterPropertyXml_core(string model, string url)
    {
        string xml = null;
        
        // File, URL and streaming-asset paths are fetched with WWW after .xml is appended; any
        // other type is read from Resources, whose paths carry no extension.
        if (tempfiletype == TFILE_TYPE.URLFILE || tempfiletype == TFILE_TYPE.LOCALFILE || tempfiletype == TFILE_TYPE.STREAMINGASSET)
        {
            url = url + ".xml";
            //http or streamingassets
            WWW www = new WWW(url);
            // Polls every 0.1 s until the download reports done.
            while (www.isDone == false) {
                yield return new WaitForSeconds(0.1f);
            }
            yield return www;
            if(www.error == null)
            {
                xml = www.text;
            }
            else
            {
                // A download error stays in the errors list until the next model load empties it.
                this.errors.Add(www.error);
            }

			www.Dispose();
			www = null;
        }
        else
        {
            //ANOTHER
            TextAsset txt = (TextAsset)Resources.Load(url, typeof(TextAsset));
            if (txt != null)
            {
                xml = txt.text;
            }
        }
        // Parsing runs only when text arrived and no download error was recorded; each section
        // below has its own handling, so a failure in one section leaves what earlier sections
        // stored.
        if(xml != null && this.errors.Count == 0)
        {
            tempmodel.bonename = new Hashtable();
            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            // Each Bobmary item becomes a float under its name attribute; for example an item
            // named walk_stride with text 0.5 gives bobmaryparam["walk_stride"] = 0.5f.
            nodeListtext = xmlDoc.SelectNodes("CharacterProperty/Bobmary/item");
            tempmodel.bobmaryparam = new Hashtable();
            try
            {
                if (nodeListtext != null)
                {
                    foreach (XmlNode node in nodeListtext)
                    {
                        XmlElement elem = (XmlElement)node;
                        float val = 0;
                        // Numbers are read with '.' as the decimal point whatever the culture; bad
                        // text throws FormatException, which is logged below.
                        val = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                        tempmodel.bobmaryparam[elem.GetAttribute("name")] = val;
                    }
                }
                else
                {
                    TError.Log(gameObject, String.Format("XMLError : \r\nXML NODE is NULL"));
                }
            }
            catch (Exception e) when (e is ArgumentNullException || e is FormatException)
            {
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }

            nodeListtext = xmlDoc.SelectNodes("CharacterProperty/Bones/item");
            try
            {
                if (nodeListtext != null)
                {
                    foreach (XmlNode node in nodeListtext)
                    {
                        XmlElement elem = (XmlElement)node;
                        // Four names are flags stored on the model as booleans, which
                        // Convert.ToBoolean reads from True or False in any case. Every other item
                        // stores its text in bonename under its name. A bad flag value throws
                        // FormatException and ends the loop, so later items are not read.
                        if (elem.GetAttribute("name") == "t_pose")
                        {
                            tempmodel.t_pose = System.Convert.ToBoolean(node.InnerText);
                            continue;
                        }
                        else if (elem.GetAttribute("name") == "lipsync_jaw_move")
                        {
                            tempmodel.lipsync_jaw_move = System.Convert.ToBoolean(node.InnerText);
                            continue;
                        }
                        else if (elem.GetAttribute("name") == "dont_use_bobmary_engine")
                        {
                            tempmodel.dont_use_bobmary_engine = System.Convert.ToBoolean(node.InnerText);
                            continue;
                        }
                        else if (elem.GetAttribute("name") == "blend_shape")
                        {
                            tempmodel.blend_shape = System.Convert.ToBoolean(node.InnerText);
                            continue;
                        }
                        tempmodel.bonename[elem.GetAttribute("name")] = node.InnerText;
                    }
                }
                else
                {
                    TError.Log(gameObject, String.Format("XMLError : \r\nXML NODE is NULL"));
                }
            }
            catch (Exception e) when (e is ArgumentNullException || e is FormatException)
            {
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }

            // コマンド用アニメーションの登録
            try
            {
                // Each item stores its text in commandAnimations under its name attribute; a later
                // item with the same name overwrites the earlier one.
                XmlNodeList commandList = xmlDoc.SelectNodes("CharacterProperty/Animations/item");
                tempmodel.commandAnimations = new Hashtable();

                foreach (XmlNode node in commandList)
                {
                    // XMLファイルの子ノード(animationタグの場合)
                    XmlElement command = (XmlElement)node;

                    string commandName = command.GetAttribute("name");

                    tempmodel.commandAnimations[commandName] = command.InnerText;
                }
            }
            catch (System.InvalidCastException e)
            {
                // These three exception kinds are added to errors as well as logged, while any
                // other exception is only logged.
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (System.ArgumentException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (System.NullReferenceException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (Exception e)
            {
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }

            try
            {
                XmlNodeList commandList = xmlDoc.SelectNodes("CharacterProperty/BlendShapes/item");
                tempmodel.blendShapesIndex = new ArrayList();
                tempmodel.blendShapesName = new ArrayList();
                // blendShapesIndex and blendShapesName stay parallel, one entry each per item.

                foreach (XmlNode node in commandList)
                {
                    // An item whose index attribute is missing or not an integer throws
                    // FormatException at int.Parse; the last catch only logs it, and items after
                    // it are not read.
                    XmlElement command = (XmlElement)node;

                    // key(BlendShapeインデックスキー)のセット
                    int index = int.Parse(command.GetAttribute("index"));

                    tempmodel.blendShapesIndex.Add(index);
                    tempmodel.blendShapesName.Add(command.InnerText);
                }
            }
            catch (System.InvalidCastException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (System.ArgumentException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (System.NullReferenceException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (Exception e)
            {
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }

            try
            {
                // With several IndexOfClosedEyesBlendShape nodes the last one wins; with none, the
                // field keeps the value the ModelDB started with.
                XmlNodeList commandList = xmlDoc.SelectNodes("CharacterProperty/Blinks/IndexOfClosedEyesBlendShape");
                foreach (XmlNode node in commandList)
                {
                    XmlElement command = (XmlElement)node;
                    tempmodel.IndexOfClosedEyesBlendShape = int.Parse(command.InnerText);

                }
            }
            catch (System.InvalidCastException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (System.ArgumentException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (System.NullReferenceException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (Exception e)
            {
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }

            nodeListtext = xmlDoc.SelectNodes("CharacterProperty/Blinks/Blink");
            if (nodeListtext != null)
            {
                // blinkNode has two slots, indexed by the E_BLINK value parsed from each Blink's
                // name attribute.
                tempmodel.blinkNode = new SBlinkData[2]; 
                foreach (XmlNode node in nodeListtext)
                {
                    XmlElement elem = (XmlElement)node;
                    string blinkType = elem.GetAttribute("name");
                    
                    // String から Enum の型に変換
                    E_BLINK blink;
                    try
                    {
                        // An unknown blink name is logged and that Blink is skipped without adding
                        // to errors.
                        blink = (E_BLINK)Enum.Parse(typeof(E_BLINK), blinkType);
                    }
                    catch (System.ArgumentException e)
                    {
                        TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
                        continue;
                    }

                    // Each child of a Blink names an E_NODE bone, and its own children give x, y
                    // and z values; for example a child named x with text 0.1 sets mx = 0.1f.
                    // Other axis names and unparseable values are ignored, and those fields keep
                    // the Node default.
                    if (node.HasChildNodes)
                    {
                        Hashtable bone = new Hashtable();

                        foreach (XmlNode node0 in node)
                        {
                            XmlElement elem0 = (XmlElement)node0;
                            string boneName = elem0.GetAttribute("name");
                            // An unknown bone name is logged and skipped, as an unknown blink is.
                            E_NODE nodeNumber;
                            if (!Enum.TryParse(boneName, out nodeNumber))
                            {
                                TError.Log(gameObject, String.Format("XMLError : \r\nunknown bone {0}", boneName));
                                continue;
                            }
                            Node bone_node = new Node();

                            if (node0.HasChildNodes)
                            {
                                foreach (XmlNode node1 in node0.ChildNodes)
                                {

                                    XmlElement elem1 = (XmlElement)node1;
                                    string axes = elem1.GetAttribute("name");
                                    string axes_str = elem1.InnerText;
                                    float axes_value = 0.0f;

                                    if (float.TryParse(axes_str, NumberStyles.Float, CultureInfo.InvariantCulture, out axes_value))
                                    {
                                        axes_value = float.Parse(axes_str, CultureInfo.InvariantCulture);

                                        switch (axes)
                                        {
                                            case "x":
                                                bone_node.mx = axes_value;
                                                break;
                                            case "y":
                                                bone_node.my = axes_value;
                                                break;
                                            case "z":
                                                bone_node.mz = axes_value;
                                                break;
                                        }
                                    }
                                }
                            }

                            // Bones are keyed by their E_NODE value, so a repeated bone replaces
                            // the earlier entry.
                            bone[nodeNumber] = bone_node;
                        }

                        tempmodel.blinkNode[(int)blink].bonename = bone;
                    }
                }

            }

            try
            {
                XmlNodeList nodelist = xmlDoc.SelectNodes("CharacterProperty/ExpressionBonePositions/Expression");
                // Thirteen expression slots; each Expression with children gets a 50-entry Node
                // array indexed by E_NODE value.
                tempmodel.expressionNode = new SExpressionData[13];

                foreach (XmlNode node in nodelist)
                {
                    XmlElement elem = (XmlElement)node;
                    string expressionName = elem.GetAttribute("name");
                    // Names map to fixed slots, with sad at 4 and angry at 3; a name not in the
                    // switch keeps 0 and writes into the neutral slot.
                    int expression_type = 0;

                    switch (expressionName)
                    {
                        case "neutral":
                            expression_type = 0;
                            break;
                        case "happy":
                            expression_type = 1;
                            break;
                        case "fear":
                            expression_type = 2;
                            break;
                        case "sad":
                            expression_type = 4;
                            break;
                        case "angry":
                            expression_type = 3;
                            break;
                        case "surprise":
                            expression_type = 5;
                            break;
                        case "disgust":
                            expression_type = 6;
                            break;
                        case "hatena":
                            expression_type = 7;
                            break;
                        case "komatta":
                            expression_type = 8;
                            break;
                        case "maitta":
                            expression_type = 9;
                            break;
                        case "laugh":
                            expression_type = 10;
                            break;
                        case "cool":
                            expression_type = 11;
                            break;
                        case "kiai":
                            expression_type = 12;
                            break;


                    }


                    if (node.HasChildNodes)
                    {
                        // A new array replaces any earlier one for the slot, so a repeated
                        // expression name keeps only its last entry.
                        tempmodel.expressionNode[expression_type].bonename = new Node[50];

                        foreach (XmlNode node0 in node)
                        {
                            XmlElement elem0 = (XmlElement)node0;
                            string boneName = elem0.GetAttribute("name");
                            if (node0.HasChildNodes)
                            {
                                foreach (XmlNode node1 in node0.ChildNodes)
                                {

                                    XmlElement elem1 = (XmlElement)node1;
                                    string axes = elem1.GetAttribute("name");
                                    string axes_str = elem1.InnerText;
                                    float axes_value = 0.0f;
                                    if (float.TryParse(axes_str, NumberStyles.Float, CultureInfo.InvariantCulture, out axes_value))
                                    {
                                        axes_value = float.Parse(axes_str, CultureInfo.InvariantCulture);


                                        // An unknown bone name throws ArgumentException from
                                        // Enum.Parse, and an E_NODE value of 50 or more throws
                                        // IndexOutOfRangeException; either one ends this whole
                                        // section and is added to errors.
                                        E_NODE nodeNumber = (E_NODE)Enum.Parse(typeof(E_NODE), boneName);
                                        switch (axes)
                                        {
                                            case "x":
                                                tempmodel.expressionNode[expression_type].bonename[(int)nodeNumber].mx = axes_value;
                                                break;
                                            case "y":
                                                tempmodel.expressionNode[expression_type].bonename[(int)nodeNumber].my = axes_value;
                                                break;
                                            case "z":
                                                tempmodel.expressionNode[expression_type].bonename[(int)nodeNumber].mz = axes_value;
                                                break;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.InvalidCastException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (System.ArgumentException e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }
            catch (Exception e)
            {
                this.errors.Add(e);
                TError.Log(gameObject, String.Format("XMLError : \r\n{0}", e.Message), e);
            }

            // XMLに値設定なし場合、デフォルト値
            if (tempmodel.bobmaryparam["sit_hiplevel"] == null) { tempmodel.bobmaryparam["sit_hiplevel"] = 0.0f; }
            // Each check reads null from the Hashtable only for a key the XML left out, so values
            // given in the file are kept and only the missing ones take these defaults.
            if (tempmodel.bobmaryparam["sit_hipposition"] == null) { tempmodel.bobmaryparam["sit_hipposition"] = -0.3f; }
            if (tempmodel.bobmaryparam["initpose_hiplevel"] == null) { tempmodel.bobmaryparam["initpose_hiplevel"] = 0.381f; }
            if (tempmodel.bobmaryparam["walk_waistlevel"] == null) { tempmodel.bobmaryparam["walk_waistlevel"] = 0.3534f; }
            if (tempmodel.bobmaryparam["length_foot"] == null) { tempmodel.bobmaryparam["length_foot"] = 0.033f; }
            if (tempmodel.bobmaryparam["length_legUpper"] == null) { tempmodel.bobmaryparam["length_legUpper"] = 0.18f; }
            if (tempmodel.bobmaryparam["length_legLower"] == null) { tempmodel.bobmaryparam["length_legLower"] = 0.18f; }
            if (tempmodel.bobmaryparam["walk_stride"] == null) { tempmodel.bobmaryparam["walk_stride"] = 0.402f; }
            if (tempmodel.bobmaryparam["walk_raise"] == null) { tempmodel.bobmaryparam["walk_raise"] = 0.081f; }
            if (tempmodel.bobmaryparam["walk_updown"] == null) { tempmodel.bobmaryparam["walk_updown"] = 0.0f; }
            if (tempmodel.bobmaryparam["lipsync_jaw"] == null) { tempmodel.bobmaryparam["lipsync_jaw"] = 70.0f; }
            if (tempmodel.bobmaryparam["lipsync_head"] == null) { tempmodel.bobmaryparam["lipsync_head"] = -20.0f; }
            if (tempmodel.bobmaryparam["lipsync_jaw_limit"] == null) { tempmodel.bobmaryparam["lipsync_jaw_limit"] = 30.0f; }
            if (tempmodel.bobmaryparam["lipsync_head_limit"] == null) { tempmodel.bobmaryparam["lipsync_head_limit"] = -30.0f; }
            if (tempmodel.bobmaryparam["openmouth_degree"] == null) { tempmodel.bobmaryparam["openmouth_degree"] = 0.6f; }
            if (tempmodel.bobmaryparam["initpose_l_shoulder_rotx"] == null) { tempmodel.bobmaryparam["initpose_l_shoulder_rotx"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_r_shoulder_rotx"] == null) { tempmodel.bobmaryparam["initpose_r_shoulder_rotx"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_l_shoulder_roty"] == null) { tempmodel.bobmaryparam["initpose_l_shoulder_roty"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_r_shoulder_roty"] == null) { tempmodel.bobmaryparam["initpose_r_shoulder_roty"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_l_shoulder_rotz"] == null) { tempmodel.bobmaryparam["initpose_l_shoulder_rotz"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_r_shoulder_rotz"] == null) { tempmodel.bobmaryparam["initpose_r_shoulder_rotz"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_l_elbow_rotx"] == null) { tempmodel.bobmaryparam["initpose_l_elbow_rotx"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_r_elbow_rotx"] == null) { tempmodel.bobmaryparam["initpose_r_elbow_rotx"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_l_wrist_roty"] == null) { tempmodel.bobmaryparam["initpose_l_wrist_roty"] = 0.0f; }
            if (tempmodel.bobmaryparam["initpose_r_wrist_roty"] == null) { tempmodel.bobmaryparam["initpose_r_wrist_roty"] = 0.0f; }
        }
        else
        {
            // On failure or error a bare model is built, with no bobmary parameters or expression
            // data; addModel_ registers it only if its model loaded.
            tempmodel = new ModelDB();
            tempmodel.bonename = new Hashtable();
        }

        yield return null;
    }
    
    private IEnumerator addModel_(string model, string filename)
    {
        // Each load starts from a new ModelDB and an empty errors list, so an earlier load's
        // errors cannot block this one's XML.
        tempmodel = new ModelDB();
        this.errors.Clear();

        //モデルデータ読込み
        yield return StartCoroutine(LoadModelFromAssetBundle_core(model, filename));

        // The XML location comes from the path the loader reports here, not from filename.
        m_loadModels.GetPath(ref tempfilepath);
        m_loadModels.GetFilePathType(ref tempfiletype);
        yield return StartCoroutine(LoadCharacterPropertyXml_core(model, tempfilepath));

        // Name and prefab are set after parsing because the XML step replaces tempmodel with a new
        // ModelDB when it fails.
        tempmodel.name = model;
        tempmodel.prefab = tempModelObject;

        // Registered only when the model loaded, so a failed name can be opened again; duplicate
        // names are not rejected, so getModelByname returns the earlier entry.
        if (tempModelObject != null)
        {
            modeldb.Add(tempmodel);
            nummodel++;
        }

        // Once loading ends, getStatusAddModel reports whether a model came.
        loadWait = false;
        loadStatus = tempModelObject != null;
    }

    //外部アセットからキャラクターを登録
    public bool addModel(string model, string filename)
    {
        // Both flags go up before the coroutine starts, so a polling caller sees the load as
        // running at once; the return value is always true, and the outcome arrives later.
        loadWait = true;
        loadStatus = true;
        StartCoroutine(addModel_(model, filename));
        
        return true;
    }


    //登録されているモデルからキャラクター追加
    public void addCharacter(string tname, string model)
    {
        // An unknown model name returns without adding a character.
        ModelDB? mdb = getModelByname(model);
        if (mdb == null)
        {
            return;
        }
        
        ModelDB m_mdb = (ModelDB)mdb;
        
        // The new character is appended to all three lists; numchar still holds the old count, so
        // it is the new entry's index.
        characterobject.Add((GameObject)Instantiate(m_mdb.prefab));
        cname.Add(tname);

        characterinstance.Add(characterobject[numchar].GetComponent("TCharacter") as TCharacter);
        
        // The registered ModelDB, expression array and blink array are handed to the TCharacter
        // before initialize is called.
        characterinstance[numchar].model = m_mdb;
            
        //objectのプロパティを継承
        characterinstance[numchar].expressionNode = m_mdb.expressionNode;
        characterinstance[numchar].blinkNode = m_mdb.blinkNode;
            
        characterinstance[numchar].initialize(tname);
        characterinstance[numchar].mandata.name = tname;

        // With _layername equal to layer 0's name nothing changes; otherwise the whole instance
        // hierarchy and its parent object move to that layer.
        if (_layername != LayerMask.LayerToName(0))
        {
            int newLayer = LayerMask.NameToLayer(_layername);
            
            SetLayerRecursively(characterobject[numchar], newLayer);
            characterobject[numchar].transform.parent.gameObject.layer = newLayer;
        }
        
        // Incremented last, which keeps numchar equal to the list length for the next call.
        numchar++;
    }
    
    /// <summary>
    /// Applies only to characters added after this call.
    /// </summary>
    public void SetLayerName(string layername)
    {
        _layername = layername;
    }

    /// <summary>
    /// Depth-first: sets the object's layer, then that of every descendant through its Transform
    /// children.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj) {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child) {
                    continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
