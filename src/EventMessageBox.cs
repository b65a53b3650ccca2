/*
 * Message box for event notices with a caption, text, an optional web image and an optional link
 * button. When immediately is false, the box shows only after the image request finishes, or at
 * once if there is no image. When true, it shows first and the image fills in later. _show picks
 * the button action from the link: an empty link passes only the middle button text. In the lobby,
 * a localized link with no '/', '\\' or '.' is a promo code or a message sent to the lobby object.
 * Anything else opens as a URL.
 */
using UnityEngine;

public class EventMessageBox : MessageBox {
    public UILabel captionLabel;
    public UILabel messageLabel;
    public UITexture image;
    public UITexture stubImage;
    public Texture2D loadedTexture;
    public WebImageLoader imageLoader;
    public ButtonReference[] lobbyButtons;

    UIButtonMessage _actionButton;

    public void Show(bool doLocalize, string caption, string message, string imageUrl, string linkUrl, string linkText, bool immediately){
        _setLabelText(captionLabel, doLocalize, caption);
        _setLabelText(messageLabel, doLocalize, message);

        if(immediately){
            _show(linkText, linkUrl);
        }

        if(!string.IsNullOrEmpty(imageUrl) && image && stubImage){
            stubImage.gameObject.SetActive(true);
            image.gameObject.SetActive(false);
            string finalImageUrl = LocalizationUtils.LocalizeText(imageUrl);
            imageLoader.StartCoroutine(imageLoader.LoadImage(finalImageUrl, delegate(WWW www) {
                if(www != null && www.error == null){
                    // URLs ending in .png get DXT5 for alpha, others DXT1. LoadImageIntoTexture
                    // replaces the 512x512 starting size with the image's own. On failure the stub
                    // image stays visible.
                    bool alpha = finalImageUrl.EndsWith(".png");
                    TextureFormat texAlpha = alpha ? TextureFormat.DXT5 : TextureFormat.DXT1;
                    loadedTexture = new Texture2D(512, 512, texAlpha, false);
                    www.LoadImageIntoTexture(loadedTexture);
                    image.mainTexture = loadedTexture;
                    image.gameObject.SetActive(true);
                    stubImage.gameObject.SetActive(false);
                }

                if(!immediately){
                    _show(linkText, linkUrl);
                }
            }));
        }else if(!immediately){
            _show(linkText, linkUrl);
        }
    }

    private void _setLabelText(UILabel label, bool doLocalize, string text){
        if(label != null){
            if(doLocalize){
                LocalizationUtils.SetLabelText(label, text);
            }else{
                label.text = text;
            }
        }
    }

    private void _show(string linkText, string linkUrl){
        if(string.IsNullOrEmpty(linkUrl)){
            Show(false, null, middleButton.text, null, null, null, null, null);
        }else{
            string localizedUrl = Localization.Get(linkUrl);
            if(localizedUrl.Split('/', '\\', '.').Length == 1 && LobbyUI.Instance() != null){
                if(localizedUrl.StartsWith("promo_code_")) {
                    Show(false, null, null, null, leftButton.text, null, linkText, delegate() {
                        // Example: "promo_code_ABC" submits "ABC".
                        PromoCodeManager.Instance().SubmitPromoCode(localizedUrl.Remove(0, "promo_code_".Length));
                    });
                }
                else {
                    Show(false, null, null, null, leftButton.text, null, linkText, delegate() {
                        LobbyUI.Instance().gameObject.SendMessage(localizedUrl);
                    });
                }
            }else{
                Show(false, null, null, null, leftButton.text, null, linkText, delegate() {
                    Application.OpenURL(localizedUrl);
                });
            }
        }
    }
}
