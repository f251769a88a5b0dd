/*
 * Builds the activity timeline of an authorisation page and opens the files that its entries point
 * to. DrawActivity rebuilds the whole sl_Activity stack from the l_AuthActivities field on every
 * call, newest entry first. The delete icon it creates removes an entry from that field and calls
 * DrawActivity again. Evidence cards store the tapped entry in the Entry field and then call
 * Tap_OpenEvidence_Tapped. When a download URL arrives, GetAzureStorageUrlCompleted sends it on
 * the main thread to OpenItem or OpenBookshelfItem, using the gl_Clicked or r_ClickedResource
 * field set beforehand, and DrawActivity and OpenItem both move the status badge from "Not
 * Started" to "Started" with the same colours.
 */
#pragma warning disable 109
using Bravatec.Xamarin.Forms;
using FFImageLoading.Svg.Forms;
using System;
using System.Linq;
using Xamarin.Forms;
using static Bravatec.Xamarin.Forms.CustomButtonMultiUser;


namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// Redraws every activity row from l_AuthActivities. The page calls it again after each
        /// change to that list, so the view always reflects the list's current contents.
        /// </summary>
        private void DrawActivity()
        {
            
            // Any activity means work has begun, so the badge moves to Started. The text check
            // leaves any other status text untouched.
            if (lbl_Status.Text == "Not Started" && l_AuthActivities.Count > 0)
            {
                lbl_Status.Text = "Started";
                lbl_Status.TextColor = Color.FromHex("B5B5B5");
                bv_Inner.Color = Color.FromHex("FFFFFF");
                bv_Outer.Color = Color.FromHex("B5B5B5");
            }

            // Clearing first makes each call a full rebuild. After a comment is deleted and the
            // page is redrawn, no stale rows or icons remain.
            sl_Activity.Children.Clear();
            // The sorted copy replaces the field, so the list passed to NewCommentEntryV2 and used
            // for deletion is also newest first. With entries stamped 09:00 and 10:00 on one day,
            // the 10:00 entry is drawn on top.
            var list = l_AuthActivities.OrderByDescending(t => t.EntryDate).ToList();
            l_AuthActivities = list;
           // The activity section is hidden when there are no entries.
           g_Activity.IsVisible = l_AuthActivities.Count > 0;
                
            
            foreach (var Entry in l_AuthActivities)
            {

                // Each row has a 50-unit column for the initials badge, a flexible middle column
                // for the heading and content, and a 75-unit column for the date or comment icons.
                // Both rows size to their content.
                Grid g_ActivityEntry = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 5,
                    Margin = 0,
                    Padding = 5,
                    ColumnDefinitions =
                        {
                            new ColumnDefinition
                            {
                                Width = new GridLength(50, GridUnitType.Absolute)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(75, GridUnitType.Absolute)
                            }
                        },
                    RowDefinitions =
                        {
                            new RowDefinition
                            {
                                Height = new GridLength(1, GridUnitType.Auto)
                            },
                            new RowDefinition
                            {
                                Height = new GridLength(1, GridUnitType.Auto)
                            }
                        },
                    Children =
                        {
                            {
                                new BoxView
                                {
                                    // This background spans all three columns and the first two
                                    // rows. The divider row added below for white entries lies
                                    // outside it.
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    Color = Entry.BGColour,
                                    CornerRadius = 2
                                },0,3,0,2

                            },
                            {
                            new Label
                            {
                                // The newline in the format puts the day, month and two-digit year
                                // on the first line and the 24-hour time on the second.
                                Text = Entry.EntryDate.ToString("dd MMM yy\nHH:mm"),
                                TextColor = Color.Gray,
                                FontFamily = dataManager.Options.TextFamily,
                                FontSize = dataManager.Options.SmallTextSize,
                                HorizontalTextAlignment = TextAlignment.End,
                                VerticalTextAlignment = TextAlignment.Center,
                                Margin = new Thickness(5,0)
                            },2,3,0,1
                            }
                        }
                };

                // Entries of any type other than 0 get a round badge with the author's initials in
                // the first column.
                if (Entry.Type != 0)
                {
                    g_ActivityEntry.Children.Add(
                        new BoxView
                        {
                            BackgroundColor = Color.FromHex("C9005C"),
                            CornerRadius = 20,
                            Margin = 5,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        }, 0, 1, 0, 1);
                    // The label is added without a position, so it lands in row 0, column 0, on
                    // top of the circle.
                    g_ActivityEntry.Children.Add(
                        new Label
                        {
                            Text = Entry.EntryInitials,
                            BackgroundColor = Color.Transparent,
                            TextColor = Color.White,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center
                        });
                }

                // The heading label is kept in a variable because the comment branch may append to
                // its text and the edit command reads it.
                Label l_Status = new Label
                {
                    Text = Entry.EntryHeading,
                    TextColor = Entry.HeaderColour,
                    FontFamily = dataManager.Options.TextFamilyBold,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = dataManager.Options.PrimaryTextSize
                };

                g_ActivityEntry.Children.Add(l_Status,1,2,0,1);

                // Comment text goes in the middle column of the second row, under the heading.
                if (Entry.Type == EntryType.Comment)
                {
                    g_ActivityEntry.Children.Add(
                        new Label
                        {
                            Text = Entry.EntryContent,
                            ClassId = "EntryContent",
                            TextColor = dataManager.Options.DarkText,
                            FontFamily = dataManager.Options.TextFamily,
                            VerticalTextAlignment = TextAlignment.Start,
                            FontSize = dataManager.Options.PrimaryTextSize
                        }, 1, 2, 1, 2);

                    // Only the comment's author gets extra controls. A just-posted comment is
                    // marked in its heading; otherwise, edit and delete icons appear while the
                    // authorisation has no AuthorisedDate.
                    if (Entry.Create_Id == dataManager.MultiUser.MultiUserId)
                    {
                        if (Entry.NewPost)
                            l_Status.Text += " - New Comment!";
                        else if (!currentAuthAssign.AuthorisedDate.HasValue)
                        {
                            CachedImageExtended editComment = new CachedImageExtended
                            {
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.EditIconBlack.png"),
                                DownsampleToViewSize = true,
                                HeightRequest = 30,
                                WidthRequest = 30,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Center,
                                Aspect = Aspect.AspectFit,
                                Margin = new Thickness(0, 0, 0, 5),
                                ClassId = "edit",
                                AutomationId = "ath_EditCommentBtn"
                            };

                            // Edit and delete share column 2, row 1. Their Start and End alignment
                            // places them side by side in that cell.
                            g_ActivityEntry.Children.Add(editComment, 2, 1);
                            editComment.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(async (p) =>
                                    {
                                            // The lambda reads l_Status.Text and l_AuthActivities
                                            // when tapped, so the new page gets the heading and
                                            // the list as they stand then. AuthRefresh runs before
                                            // the page is pushed.
                                            NewCommentEntryV2 ncPage = new NewCommentEntryV2(dataManager, lbl_Status.Text, currentAuthAssign, l_Status.Text, Entry.EntryContent, l_AuthActivities, true);
                                            ncPage.AuthRefresh(dataManager.MultiUser, dataManager.AppVersion);
                                            await Navigation.PushAsync(ncPage);
                                     })
                            });


                            CachedImageExtended deleteComment = new CachedImageExtended
                            {
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.delete_dark.png"),
                                DownsampleToViewSize = true,
                                HeightRequest = 30,
                                WidthRequest = 30,
                                HorizontalOptions = LayoutOptions.End,
                                VerticalOptions = LayoutOptions.Center,
                                Aspect = Aspect.AspectFit,
                                Margin = new Thickness(0, 0, 0, 5),
                                ClassId = "delete",
                                AutomationId = "ath_DeleteCommentBtn"
                            };

                            g_ActivityEntry.Children.Add(deleteComment, 2, 1);
                            deleteComment.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                CommandParameter = Entry,
                                Command = new Command((p) =>
                                    {
                                        // The entry is passed as the command parameter and located
                                        // with IndexOf. It must still be in the list, or RemoveAt
                                        // receives -1 and throws. Each redraw recreates every
                                        // icon, so each icon refers to an entry that is in the
                                        // current list.
                                        AuthActivity selectedComment = (AuthActivity)p;
                                        l_AuthActivities.RemoveAt(l_AuthActivities.IndexOf(selectedComment));
                                        DrawActivity();
                                    })
                            });
                        }
                    }
                }

                // Evidence shows a file card spanning the middle and right columns of row 1: an
                // icon, the file name, and a "more" button; either offers the file's actions.
                if (Entry.Type == EntryType.Evidence)
                {
                    // The evidence card has one 100-unit row with columns of 80 units, flexible
                    // width, and 40 units for the icon, the file name and the more button.
                    var denseMatrixGridLayout = new Grid
                    {
                        BackgroundColor = Color.White,
                        Margin = new Thickness(3),
                        AutomationId = "ath_OpenEvidence",
                        RowDefinitions =
                        {
                            new RowDefinition
                            {
                                Height = new GridLength(100, GridUnitType.Absolute)
                            }
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition
                            {
                                Width = new GridLength(80, GridUnitType.Absolute)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(40, GridUnitType.Absolute)
                            }
                        },
                        Children =
                        {
                            new BoxView
                            {
                                // This tinted box is added without a position, so it fills only
                                // column 0, behind the file icon.
                                Color = Color.FromHex("F2F2F9"),
                                Margin = 5,
                                CornerRadius = 2
                            }
                        }
                    };

                    // The SVG resource name is built from the value ResourceIcon returns for the
                    // extension of the file name in EntryContent.
                    denseMatrixGridLayout.Children.Add(
                        new SvgCachedImage
                        {
                            Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + ResourceIcon(FileExtension(Entry.EntryContent)) + ".svg"),
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(5, 5),
                            DownsampleToViewSize = true,
                            HeightRequest = 25,
                            WidthRequest = 25
                        });
                    denseMatrixGridLayout.Children.Add(new Label
                    {
                        Text = Entry.EntryContent,
                        TextColor = dataManager.Options.DarkText,
                        FontSize = dataManager.Options.SecondaryTextSize,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontFamily = dataManager.Options.TextFamily
                    }, 1, 0);
                    CachedImageExtended more = new CachedImageExtended
                    {
                        Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIcon.png"),
                        DownsampleToViewSize = true,
                        WidthRequest = 30,
                        Aspect = Aspect.AspectFit,
                        Margin = 5
                    };
                    denseMatrixGridLayout.Children.Add(more, 2, 0);

                    // Tap_OpenEvidence_Tapped acts on the Entry field: it is set to this entry first.
                    var openEvidence = new Command(() => { this.Entry = Entry; Tap_OpenEvidence_Tapped(denseMatrixGridLayout, EventArgs.Empty); });
                    // Both the more button and the whole card run the same command, so tapping
                    // anywhere on the card opens the evidence.
                    more.GestureRecognizers.Add(new TapGestureRecognizer { Command = openEvidence });
                    denseMatrixGridLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = openEvidence });
                    g_ActivityEntry.Children.Add(denseMatrixGridLayout, 1, 3, 1, 2);
                }

                // White rows get a third auto-height row holding a one-unit grey line across all
                // columns. Its top margin of 10 separates it from the content above.
                if (Entry.BGColour == Color.White)
                {
                    // add divider
                    g_ActivityEntry.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });
                    g_ActivityEntry.Children.Add(new BoxView
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.LightGray,
                        Margin = new Thickness(0, 10, 0, 0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End
                    }, 0, 3, 2, 3);
                }
                
                // Rows are appended in sorted order, so the stack reads newest to oldest.
                sl_Activity.Children.Add(g_ActivityEntry);
            }
        }



        /// <summary>
        /// Receives the download URL for the last clicked file. EvidenceType and either gl_Clicked
        /// or r_ClickedResource must already describe that file, because they, not the URL, decide
        /// what is opened.
        /// </summary>
        private void GetAzureStorageUrlCompleted(string s_Url)
        {
            try
            {
                // Opening pages and showing alerts must happen on the main thread, so the work is
                // queued there.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The lambda runs later, so failures while opening the file are caught here,
                    // not by the outer catch. For example, a ResourceId that Convert.ToInt32
                    // cannot parse shows the download alert.
                    try
                    {
                        // True opens an evidence link through OpenItem; false opens a bookshelf
                        // resource by its numeric id.
                        if (EvidenceType)
                            OpenItem(gl_Clicked.Link_Id, s_Url, gl_Clicked.Link_Description);
                        else
                            OpenBookshelfItem(Convert.ToInt32(r_ClickedResource.ResourceId), s_Url, r_ClickedResource.Description);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Oops", "File has failed to download. Please wait and try again or contact uploader", "OK");
                    }
                });
            }
            catch (Exception ex)
            {
                // This catch only covers errors raised while queueing the work on the main thread.
                dataManager.GenericFaultHandling(ex);
            }
        }
                
        /// <summary>
        /// Returns the extension of a file name including the dot, or an empty string if the
        /// name has no dot.
        /// </summary>
        private static string FileExtension(string name)
        {
            // LastIndexOf picks the final dot, so "report.final.pdf" gives ".pdf", "README" gives
            // an empty string, and null also gives an empty string.
            int dot = name == null ? -1 : name.LastIndexOf('.');
            // The extension keeps its case, so "PHOTO.PNG" gives ".PNG", which the lowercase lists
            // in OpenItem do not match.
            return dot < 0 ? string.Empty : name.Substring(dot);
        }

        /// <summary>
        /// Marks the document as viewed, then shows it. Images appear in an embedded HTML page, and
        /// other files appear in a web view or are handed to the system.
        /// </summary>
        void OpenItem(int DocumentId, string Url, string Description)
        {
            // Only the first view of a document records its id, so l_ResourceIdsViewed never holds
            // the same id twice.
            if (dataManager.l_ResourceIdsViewed.Where(c => c.ResourceId == DocumentId).Count() == 0)
            {
                dataManager.l_ResourceIdsViewed.Add(new GetMultiUserResourcesViewedResult { ResourceId = DocumentId });
                // This is the same badge change as in DrawActivity, so opening a file counts as
                // starting even when no activity has been drawn.
                if (lbl_Status.Text == "Not Started")
                {
                    lbl_Status.Text = "Started";
                    lbl_Status.TextColor = Color.FromHex("B5B5B5");
                    bv_Inner.Color = Color.FromHex("FFFFFF");
                    bv_Outer.Color = Color.FromHex("B5B5B5");
                }
            }

            // Compares the extension of Description against the extensions. A description such
            // as "photo.png" matches.
            if (new string[] { ".png", ".jpg" }.Contains(FileExtension(Description)))
            {
                // Images are wrapped in generated HTML and shown in the custom web view at full
                // width, instead of being loaded directly.
                ContentPage viewPage = new ContentPage { Title = Description, BackgroundColor = dataManager.Options.PageBackground };
                CustomWKWebView viewer = new Forms.CustomWKWebView { BackgroundColor = dataManager.Options.PageBackground };

                // The page is pushed before its content is set, and the push is not awaited. The
                // viewer is filled in while navigation proceeds.
                Navigation.PushAsync(viewPage);

                // The image source is HelperMethods.GetUrl(Url), not the raw URL. The surrounding
                // style sets a white background and no margins.
                string html = "<html><head><style type=\"text/css\"> html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } </style></head><body><div style=\"width:100%;text-align:center;\"><img style=\"width:100%;\" src=\"" + HelperMethods.GetUrl(Url) + "\" /></div></body></html>";
                viewer.Source = new HtmlWebViewSource { Html = html };
                viewPage.Content = viewer;
            }
            else
            {
                // On Android, files other than these video types go to the system with the raw
                // Url. The Url must be absolute, or the Uri constructor throws UriFormatException;
                // when the call comes from GetAzureStorageUrlCompleted, that exception becomes the
                // download alert.
                if (Device.RuntimePlatform == Device.Android && !new string[] { ".mov", ".wmv", ".mp4" }.Contains(FileExtension(Description)))
                {
                    Device.OpenUri(new Uri(Url, UriKind.Absolute));
                }
                else
                {
                    // Other platforms, and videos on Android, get an in-app WebView pointed at
                    // HelperMethods.GetUrl(Url). Its source is set after the push.
                    ContentPage viewPage = new ContentPage { Title = Description, BackgroundColor = dataManager.Options.PageBackground };
                    WebView viewer = new WebView { BackgroundColor = dataManager.Options.PageBackground };
                    
                    viewPage.Content = viewer;

                    Navigation.PushAsync(viewPage);
                    viewer.Source = HelperMethods.GetUrl(Url);
                }
            }

        }
    }
}
