/*
 * Static front for a single progress dialog: a scene registers its instance with SetInstance, then
 * ShowProgress and Hide act on it, and both do nothing until an instance has been set.
 */
using UnityEngine;

public class ProgressDialogUI : MonoBehaviour {
    public UILabel textLabel;
    private static ProgressDialogUI _instance;
    public static void SetInstance(ProgressDialogUI instance) {
        _instance = instance;
    }

    public static void ShowProgress(string text, bool doLocalize = true) {
        if (_instance == null) return;
        _instance.Show(doLocalize, text);
    }

    public static void Hide() {
        if (_instance == null) return;
        _instance.Close();
    }

    public void Show(bool doLocalize, string text) {
        // With doLocalize the text is used as a localization key; otherwise it is shown as given.
        if (doLocalize) { 
            LocalizationUtils.SetLabelText(this.textLabel, text);
        } else {
            this.textLabel.text = text;
        }
        UIUtils.SetActive(base.gameObject, true, false);
    }

    public void Close() {
        UIUtils.SetActive(base.gameObject, false, false);
    }
}
