/*
 * Fills preset language toggles from LanguagesDB in its iteration order, up to the number of
 * toggles, and applies the chosen language.
 */
using System;
using UnityEngine;

using SelroVan.GameData;

public class LanguagesUI : MonoBehaviour {
    public GameObject settings;
    public UIToggle buttonPrefab;
    public UIGrid buttonsGrid;
    [SerializeField]
    UIToggle[] buttons = new UIToggle[0];

    void Awake(){
        Init();
    }
        
    public void Init(){
        int index = 0;
        foreach(LanguageData langData in LanguagesDB.Iterator()){
            if(index >= buttons.Length){
                break;
            }
            UIToggle button = buttons[index];
            UILabel label = button.GetComponentInChildren<UILabel>();
            if(label != null){
                label.text = langData.localizedName;
            }
            // The toggle's name holds the language name that OnLanguageClick passes on. Only the
            // current language starts checked.
            button.name = langData.name;
            button.startsActive = false;
            button.value = Localization.language.Equals(langData.name);
            index++;
        }
        buttonsGrid.repositionNow = true;
    }

    public void OnLanguageClick(){
        for(int i = 0; i < buttons.Length; i++){
            // Takes the first checked toggle; with none checked, the language stays the same.
            if(buttons[i].value){
                GameDataManager.SetCurrentLanguage(buttons[i].name);
                break;
            }
        }
    }
	
	public void OnConfirmClick() {
		UIUtils.SetActive(gameObject,false);
		UIUtils.SetActive(settings, true);
	}
}
