using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Test component: a button that streams one audio clip from a fixed URL and plays it, plus a
/// helper that renders text as a QR code.
/// </summary>
public class test : MonoBehaviour {

	public Button bTest;
	public Text tTest;
	public AudioSource aWord;
	public GameObject sA;
	public Image iQcode;

	Texture2D encoded;
	string Lastresult;
    int sec;
    int Fixedsec;
	
	/// <summary>
	/// Returns width*height pixels for the QR image, ready to copy into a Texture2D of the same
	/// size.
	/// </summary>
	private static Color32[] Encode(string textForEncoding, int width, int height) {
		var writer = new ZXing.BarcodeWriter {
			Format = ZXing.BarcodeFormat.QR_CODE,
			Options = new ZXing.QrCode.QrCodeEncodingOptions {
				Height = height,
				Width = width
			}
		};
		return writer.Write(textForEncoding);
	}
	
	
	int GetId(){
		return 100;
	}
	// Use this for initialization
	void Start () {
		bTest.onClick.AddListener(OnTestClick);
	}

	void OnTestClick(){

		StartCoroutine ("Test");

	}

	//获取网络音频
    IEnumerator Test()
    {    
		// The request starts on construction; the clip is only usable after the yield below
		// completes.
		WWW www = new WWW ("http://audio-cdn.example/test/1_1.mp3");
                
		yield return www;

		//获取www中的音频赋给AudioSource
		aWord.clip = www.GetAudioClip ();
		//播放音频
		aWord.Play ();
		
	}
	//获取本地音频
	IEnumerator LoadLocalAudio(string url)
	{
		// Loads from the Resources folder; the url argument is not read.
		aWord.clip = Resources.Load<AudioClip>("audio/bridget/char/a");       
		aWord.Play();
		yield break;
	}

	// Update is called once per frame
	void Update () {
	
	}

	void FixedUpdate () 
    {
 
	}

}
