/*
 * Fills the diamond store panel with local prices from Purchaser and sends each buy button to the
 * matching Purchaser purchase after a short delay. The coin and diamond counters are found by tag
 * in Start, so SetCoinText and SetDiamondText depend on Start having run; both reread the saved
 * totals.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IAPPanelScript : MonoBehaviour 
{
	[SerializeField] private Text d90Text;

	[SerializeField] private Text d500Text;

	[SerializeField] private Text d1200Text;

	[SerializeField] private Text d2500Text;

	[SerializeField] private Text d6500Text;

	[SerializeField] private Text d14000Text;

	[SerializeField] private GameObject purchaseRemoveAdsTextGO;


	// Canvas'da oyuncunun sahip olduğu altın ve diamond sayılarını gösteren text'ler
	Text coinText;
	Text diamondText;

	// Use this for initialization
	void Start () 
	{
		// Text değişkenlerini tagları sayesinde bulma
		coinText = GameObject.FindGameObjectWithTag("CoinsText").GetComponent<Text>();
		diamondText = GameObject.FindGameObjectWithTag ("DiamondsText").GetComponent <Text>();


		d90Text.text =  Purchaser.instance.GetLocalPrice90Diamonds();
		d500Text.text =  Purchaser.instance.GetLocalPrice500Diamonds();
		d1200Text.text = Purchaser.instance.GetLocalPrice1200Diamonds();
		d2500Text.text = Purchaser.instance.GetLocalPrice2500Diamonds();
		d6500Text.text = Purchaser.instance.GetLocalPrice6500Diamonds();
		d14000Text.text = Purchaser.instance.GetLocalPrice14000Diamonds();

		// reklamkapatma ücreti dinamik geliyor,
		// son kullanıcı reklamları kapalı olarak satın aldıysa buna gerek yok.
		if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 0)
		{
			purchaseRemoveAdsTextGO.SetActive(false);
		}

	} 


	public void SetCoinText()
	{
		int coinCount = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
		coinText.text = "" + coinCount ;
	}

	public void SetDiamondText()
	{
		int diamondCount = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
		diamondText.text = "" + diamondCount ;
	}
	IEnumerator _PressButtonAnim(int diamondInt)
	{
		// The Purchaser call is made 0.21 s after the tap, on a later frame than the button press.
		yield return new WaitForSeconds (0.21f);

		// Any value other than the six pack sizes does nothing.
		switch (diamondInt) 
		{
		case 90:
			Purchaser.instance.Buy90Diamonds ();
			break;
		case 500:
			Purchaser.instance.Buy500Diamonds ();
			break;
		case 1200:
			Purchaser.instance.Buy1200Diamonds ();
			break;
		case 2500:
			Purchaser.instance.Buy2500Diamonds ();
			break;
		case 6500:
			Purchaser.instance.Buy6500Diamonds ();
			break;
		case 14000:
			Purchaser.instance.Buy14000Diamonds ();
			break;
		}

	}

	/// <summary>
	/// Each public buy method passes its pack size, which is the same number the switch uses to
	/// choose the Purchaser call.
	/// </summary>
	public void Buy90Diamonds () 
	{
		StartCoroutine (_PressButtonAnim (90));
	}

	public void Buy500Diamonds () 
	{
		StartCoroutine (_PressButtonAnim (500));
	}
	public void Buy1200Diamonds () 
	{
		StartCoroutine (_PressButtonAnim (1200));
	}

	public void Buy2500Diamonds () 
	{
		StartCoroutine (_PressButtonAnim (2500));
	}

	public void Buy6500Diamonds () 
	{
		StartCoroutine (_PressButtonAnim (6500));
	}
		
	public void Buy14000Diamonds () 
	{
		StartCoroutine (_PressButtonAnim (14000));
	}
		
}
