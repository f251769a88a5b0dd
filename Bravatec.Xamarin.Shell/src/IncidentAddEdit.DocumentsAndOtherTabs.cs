/*
 * Builds the contents of two tabs of the incident add/edit page. The documents tab gets two
 * headings, an upload button, a hidden busy indicator, a stack for images and a tappable document
 * list. The other tab gets a single auto-height editor. Both methods only add children to
 * sl_Documents and sl_Other and assign page fields such as btn_Upload, ai_Uploading, f_Uploading,
 * sl_DocImages, lv_DocList and txt_OtherInformation, so those fields stay null until these methods
 * have run. Tapping a document row chooses how to show it from the file name's extension.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell {
    public partial class IncidentAddEdit : CorePage {

        #region TAB - DOCUMENTS
        private void BuildDocumentsTab() {
            sl_Documents.Children.Add(new FontLabel() {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Supporting documents (e.g. photographs, injured party training records, risk assessments etc)",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            sl_Documents.Children.Add(new FontLabel() {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Please ensure that all risk assessments are reviewed, refresher training undertaken and repair works organised if required",
                FontSize = DataManager.Options.SmallTextSize,
                TextColor = DataManager.Options.DarkText
            });

            // The button is kept in a field rather than only added to the layout, so other code on
            // the page can reach it after this method returns.
            btn_Upload = new BackgroundButton() {
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize,
                Text = "Upload Image",
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                FontAttributes = FontAttributes.Bold,
                BorderRadius = DataManager.Options.MainButtonBorders,
                AutomationId = "sts_IncidentAddEdit_UploadImgBtn"
            };
            btn_Upload.Clicked += btn_Upload_Clicked;
            sl_Documents.Children.Add(btn_Upload);

            // The indicator starts hidden and stopped, and it sits inside a frame that is also
            // hidden. Showing upload progress therefore needs the frame made visible as well as
            // the indicator.
            ai_Uploading = new ActivityIndicator() {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = false,
                IsRunning = false,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            // The frame adds 30 units of padding above and below the 30-unit indicator, reserving
            // about 90 units of height while it is visible.
            f_Uploading = new Frame() {
                Content = ai_Uploading,
                IsVisible = false,
                BackgroundColor = DataManager.Options.Transparent,
                Padding = new Thickness(0, 30),
                HasShadow = false
            };
            sl_Documents.Children.Add(f_Uploading);

            // The stack is added empty and is kept in a field so that images can be added to it
            // later.
            sl_DocImages = new StackLayout() {
                BackgroundColor = DataManager.Options.PageBackground,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 5),
                Spacing = 10
            };
            sl_Documents.Children.Add(sl_DocImages);

            // Every row is a DocumentsList.ListViewRow at a fixed height of 50. RetainElement
            // keeps one cell per item instead of recycling cells.
            lv_DocList = new ListView(ListViewCachingStrategy.RetainElement) {
                BackgroundColor = DataManager.Options.PageBackground,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "sts_IncidentAddEdit_DocListView",
                RowHeight = 50
            };
            AutomationProperties.SetIsInAccessibleTree(lv_DocList, false);
            lv_DocList.ItemTemplate = new DataTemplate(typeof(DocumentsList.ListViewRow));
            lv_DocList.ItemTapped += (sender, e) => {
                Documents item = e.Item as Documents;
                DataManager.RecordActivity(34, "Incidents - Add Edit - Document Selected - DocumentId:" + item.DocumentId);
                // The extension is the text after the last dot, lowercased, so "Site.Photo.JPG"
                // gives "jpg". A name with no dot leaves the extension empty, which matches
                // neither the video nor the image checks and falls through to the final branch.
                string extention = "";
                if(item.FileName.Contains("."))
                    extention = item.FileName.Substring(item.FileName.LastIndexOf(".", StringComparison.Ordinal) + 1).ToLower();

                if (extention == "mp4") {
                    // Video playback is dispatched to the main thread, whereas the other branches
                    // build pages directly in the tap handler.
                    Device.BeginInvokeOnMainThread(() => {
                        DataManager.PlayVideo(item.FileName, item.AzureUrl, 0, 0);
                    });
                } else if (new string[] { "jpg", "jpeg", "png", "gif", "bmp" }.Contains(extention)) {
                    // Images are shown by wrapping the resolved URL in a small HTML page with zero
                    // margins, where the img tag is stretched to 100% of the width.
                    ContentPage page_image = new ContentPage() {
                        Title = item.FileName,
                        BackgroundColor = DataManager.Options.PageBackground,
                    };
                    CustomWKWebView cus_View = new CustomWKWebView() {
                        BackgroundColor = DataManager.Options.PageBackground
                    };
                    // The page is pushed before its content is assigned further down. The web view
                    // is attached once the HTML source has been set.
                    Navigation.PushAsync(page_image);
                    string htmlSource = "<html>" +
                        "<head>" +
                        "<style type=\"text/css\"> " +
                            "html,body { " +
                            "margin:0; " +
                            "padding:0; " +
                            "background: #FFFFFF; " +
                            "color: #242424; " +
                            "font-size:13px; " +
                            "font-family: Verdana, Geneva, sans-serif; } " +
                        "</style>" +
                        "</head>" +
                        "<body>" +
                            "<div style=\"width:100%;text-align:center;\"><img style=\"width:100%;\" src=\"" + HelperMethods.GetUrl(item.AzureUrl) + "\" /></div>" +
                        "</body>" +
                    "</html>";
                    cus_View.Source = new HtmlWebViewSource() {
                        Html = htmlSource
                    };
                    page_image.Content = cus_View;
                } else {
                    // On Android, any extension that is neither video nor image is handed to the
                    // system through Device.OpenUri. This uses the raw AzureUrl, not
                    // HelperMethods.GetUrl. The Uri constructor with UriKind.Absolute throws if
                    // that value is not an absolute URI.
                    if (Device.RuntimePlatform == "Android" && extention != "mp4") {
                        Device.OpenUri(new Uri(item.AzureUrl, UriKind.Absolute));
                    } else {
                        // On other platforms the file is loaded into a plain WebView page from the
                        // URL that HelperMethods.GetUrl returns.
                        ContentPage page_document = new ContentPage() {
                            Title = item.FileName,
                            BackgroundColor = DataManager.Options.PageBackground
                        };
                        WebView cus_View = new WebView() {
                            BackgroundColor = DataManager.Options.PageBackground
                        };
                        page_document.Content = cus_View;
                        Navigation.PushAsync(page_document);
                        cus_View.Source = HelperMethods.GetUrl(item.AzureUrl);
                    }
                }
            };
            sl_Documents.Children.Add(lv_DocList);
        }
        #endregion TAB - DOCUMENTS

        #region TAB - OTHER
        private void BuildOtherTab() {
            sl_Other.Children.Add(new FontLabel() {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Additional relevant information e.g. crime report number:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            // The placeholder and the typed text share c_PickerText as their colour. The keyboard
            // capitalizes the start of each sentence.
            txt_OtherInformation = new EditorAutoHeight() {
                Placeholder = "Type here...",
                PlaceholderColor = this.c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = this.c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_OtherInformationEditor",
                FontFamily = DataManager.Options.TextFamily
            };
            sl_Other.Children.Add(txt_OtherInformation);
        }
        #endregion TAB - OTHER
    }
}
