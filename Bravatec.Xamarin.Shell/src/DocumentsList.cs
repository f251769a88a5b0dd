/*
 * A page that lists stored documents, either the signed-in user's own (doc type 0) or those
 * attached to an event and its course type (doc type 1), and opens a tapped document through a web
 * link. The constructor builds the controls, shows a spinner and starts GetDocuments. That method
 * appends the API results to _documents through GetDocumentsComplete, which queues Render on the
 * main thread. Render swaps the spinner for the finished layout and adds rows to the ListView in
 * pages of 50 as the user scrolls. When _events is null, an add button uploads a picked file and
 * puts it at the top of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.Event;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell.Controllers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class DocumentsList : ContentPage
    {
        /// <summary>
        /// Render picks the layout by whether this is null, not by the doc type: null gives the "My
        /// Documents" layout with the add button. For type 1 it must be set, since its Id and
        /// Type.Id are read.
        /// </summary>
        Course _events;
        /// <summary>
        /// Every loaded document, in display order. Paging reads slices from it, and on the event
        /// page it holds the event's documents followed by the course type's documents.
        /// </summary>
        List<Documents> _documents = new List<Documents>();
        DataManager DataManager;
        Grid mainGrid;
        Button btn_AddDoc = new Button();
        bool isUploading;
        FileUpload _currentFileUpload;
        List<FileUpload> fileUploads = new List<FileUpload>();
        /// <summary>
        /// Uploads made on this page. AddRowToList and its tap handler find entries here by
        /// DocumentId.
        /// </summary>
        List<Documents> newDocs = new List<Documents>();
        readonly ISettingsManager ism;
        public ILoadingOverlayControl OverlayController
        {
            // Resolved from the DependencyService on first access and cached in the backing field
            // after that.
            get { return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>()); }
        }
        ILoadingOverlayControl _overlayController;
        
        ListView lv_Documents;
        /// <summary>
        /// Zero-based index of the last page copied into l_DocsToRender. It starts at 0 because
        /// Render copies the first page directly.
        /// </summary>
        int i_Page;
        int i_PageSize;
        /// <summary>
        /// rowContainer and rowId serve AddRowToList only; rowId is the grid row the next added row
        /// goes into.
        /// </summary>
        Grid rowContainer;
        int rowId;

        /// <summary>
        /// The ListView's ItemsSource. It is a plain List that raises no change events, so each
        /// change resets ItemsSource to null and assigns it again to make the list re-read it.
        /// </summary>
        List<DocListViewItem> l_DocsToRender = new List<DocListViewItem>();

        /// <summary>
        /// i_DocType 0 loads the user's documents and 1 loads the event's. For any other value
        /// Title stays unset, GetDocuments matches no case and the spinner stays.
        /// </summary>
        public DocumentsList(DataManager dataManager, Course events, int i_DocType)
        {            
            NavigationPage.SetHasBackButton(this, dataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, dataManager.Options.ShowNavBarMenu);
            DataManager = dataManager;
            _events = events;
            ism = DependencyService.Get<ISettingsManager>();

            // With 120 documents the list first shows 50, then 100, then all 120 as the last row
            // comes into view each time.
            i_PageSize = 50;

            switch (i_DocType)
            {
                // My Documents Page
                case 0:
                {
                    Title = "Documents";                        
                    break;
                }

                // Event Documents Page
                case 1:
                {
                    Title = DataManager.Options.EventLabelText + " Documents";
                    break;
                }
            }

            BackgroundColor = DataManager.Options.PageBackground;

            // The list and the empty notice are both placed in the single star row's cell 0,0, so
            // they overlap and visibility decides which one shows.
            mainGrid = new Grid
            {
                BackgroundColor = DataManager.Options.PageBackground,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            // Added in Loading activity indicator as a workaround for the fact my network call and populate data is really slow
            Content = new ActivityIndicator {
                IsRunning = true,
                IsEnabled = true,
                IsVisible = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Color = dataManager.Options.ActivityIndicatorColor
            };

            // Creating the ListView
            lv_Documents = new ListView(ListViewCachingStrategy.RetainElement)
            {
                ItemTemplate = new DataTemplate(typeof(ListViewRow)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                AutomationId = "AutoPickerList"
            };

            // Keeps the list out of the accessibility tree, so screen readers skip it.
            AutomationProperties.SetIsInAccessibleTree(lv_Documents, false);

            // Tapping a row asks the API for a link to the stored file and opens it with the
            // system launcher.
            lv_Documents.ItemTapped += (sender, e) =>
            {
                var doc = (DocListViewItem)e.Item;

                // The handler is not async, so it runs the call on a pool thread and reads Result.
                // Execution continues only after the response has arrived.
                var result = Task.Run(async () =>          
                {                    
                    // The stored name is the id and file name joined by an underscore, then
                    // escaped: DocId 42 with "my file.pdf" becomes "42_my%20file.pdf", read from
                    // the "documents" container.
                    var urlResult = await DataManager.api.CallApiAsync<Dictionary<string, string>>($"/v1/news/AzureUrl?ContainerName=documents&Filename={Uri.EscapeDataString($"{doc.DocId}_{doc.FileName}")}");
                    return urlResult.Item2;
                }).Result;

                // Only the first entry of the returned dictionary is used. An empty dictionary or
                // a blank value shows the same alert.
                if (result.Count() > 0)
                {
                    if (!string.IsNullOrWhiteSpace(result.First().Value))
                    {
                        Launcher.TryOpenAsync(new Uri(result.First().Value));
                    }
                    else
                    {
                        DisplayAlert("Oops", "Unable to open document", "Close");
                    }
                }
                else
                {
                    DisplayAlert("Oops", "Unable to open document", "Close");
                }
            };

            // GetDocuments is async void, so the constructor returns at once and the page shows
            // the spinner until Render runs.
            GetDocuments(i_DocType);
        }

        async void GetDocuments(int i_DocType)
        {
            try
            {
                switch (i_DocType)
                {
                    // My Documents Page
                    case 0:
                    {
                        // The current user's documents (ItemId 0), sorted so the most recent
                        // UploadDate comes first.
                        var myDocs_result = await DataManager.api.CallApiAsync<List<Documents>>($"/v1/misc/Documents?MultiUserId={DataManager.MultiUser.MultiUserId}&ItemId=0");

                        if (myDocs_result.Item1)
                            GetDocumentsComplete(myDocs_result.Item2.OrderByDescending(t => t.UploadDate).ToList());

                        break;
                    }

                    // Event Documents Page
                    case 1:
                    {
                        // _events.Id.Value throws when the id is null; the catch below then
                        // renders with an empty result.
                        var evt_result = await DataManager.api.CallApiAsync<List<Documents>>($"/v1/misc/Documents?MultiUserId=-1&Container=EventCourse&ItemId={_events.Id.Value}");

                        if (evt_result.Item1)
                        {
                            // The event's own documents are stored first. The course type's
                            // documents are appended after them by GetDocumentsComplete, and
                            // neither list is sorted.
                            _documents = evt_result.Item2;

                            var course_result = await DataManager.api.CallApiAsync<List<Documents>>($"/v1/misc/Documents?MultiUserId=-1&Container=EventCourseName&ItemId={_events.Type.Id.Value}");

                            if (course_result.Item1)
                                GetDocumentsComplete(course_result.Item2);
                        }

                        break;
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
                // Any failure still renders the page, showing whatever is already in _documents,
                // or the empty notice if nothing was loaded.
                GetDocumentsComplete(new List<Documents>());
            }
        }

        /// <summary>
        /// Appends rather than replaces, which is what joins the two event lists. Render is posted
        /// to the main thread because it builds and assigns views.
        /// </summary>
        void GetDocumentsComplete(List<Documents> result)
        {
            try
            {
                // A failure here skips Render and shows the empty notice through DisplayNotice.
                _documents.AddRange(result);

                Device.BeginInvokeOnMainThread(Render);            
            }
            catch
            {
                //If we error we should handle that nicely.
                DisplayNotice();
            }
        }

        void Render()
        {
            try
            {
                    lv_Documents.ItemAppearing += (sender, e) =>
                    {
                        if (e.Item as DocListViewItem != null)
                        {
                            var doc = (DocListViewItem)e.Item;

                            // This is infinite scroll. When the last rendered row comes into view
                            // and its id is not the id of the last loaded document, the next page
                            // is appended. The check compares ids, so it relies on document ids
                            // being distinct. With no loaded documents (only uploads shown) there
                            // is nothing to append.
                            if (doc == l_DocsToRender.LastOrDefault() && _documents.Count > 0 && doc.DocId != _documents.LastOrDefault().DocumentId)
                            {
                                // With 120 documents: page 1 takes Skip(50).Take(50), rows 50–99.
                                // Page 2 takes rows 100–119. After that the last row's id matches
                                // the last document's id, so no more pages are added.
                                i_Page += 1;

                                // Clearing ItemsSource before reassigning makes the ListView pick
                                // up the appended rows from the same list instance.
                                lv_Documents.ItemsSource = null;

                                l_DocsToRender.AddRange(_documents.Skip(i_Page * i_PageSize).Take(i_PageSize).Select(t =>
                                                                                                new DocListViewItem
                                                                                                {
                                                                                                    DocId = t.DocumentId,
                                                                                                    FileName = t.FileName
                                                                                                }));

                                lv_Documents.ItemsSource = l_DocsToRender;
                            }
                        }                                    
                    };
                

                // First page only; later pages come from the ItemAppearing handler above.
                l_DocsToRender.AddRange(_documents.Take(i_PageSize).Select(t =>
                {
                    return new DocListViewItem
                    {
                        DocId = t.DocumentId,
                        FileName = t.FileName
                    };
                }));

                lv_Documents.ItemsSource = l_DocsToRender;

                // The list is always added but is visible only when documents exist. The empty notice shares cell 0,0
                // and is visible only when the count is zero, so exactly one of the two shows.
                lv_Documents.IsVisible = _documents?.Count > 0;
                mainGrid.Children.Add(lv_Documents, 0, 0);
                
                // Tagged by nothing but its type: the upload handler hides every Label in mainGrid
                // to remove this notice.
                mainGrid.Children.Add(new Label
                {
                    Text = "There are no documents attached.",
                    TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(20, 0),
                    IsVisible = _documents?.Count == 0
                }, 0, 0);

                // Row 0 (star) holds mainGrid and row 1 (55 units) holds the 50-unit add button.
                var eventGrid = new Grid();

                // My Documents Page
                if (_events == null)
                {
                    eventGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    eventGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55, GridUnitType.Absolute) });
                    eventGrid.Children.Add(mainGrid);

                    btn_AddDoc = new Button
                    {
                        Text = "Add Document",
                        HeightRequest = 50,
                        CornerRadius = 0,
                        FontSize = 13,
                        TextColor = DataManager.Options.ButtonText,
                        BackgroundColor = DataManager.Options.Primary,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        AutomationId = "doclist_adddoc"
                    };

                    eventGrid.Children.Add(btn_AddDoc, 0, 1);                

                    btn_AddDoc.Clicked += Btn_AddDoc_Clicked;

                    // Add grid to content page
                    if (DataManager.Options.PageBackgroundImageSource != null)
                    {
                        // The image goes into cell 0,0 before the content, so the content is drawn
                        // on top of it.
                        var backgroundGrid = new Grid();

                        backgroundGrid.Children.Add(new Image
                        {
                            Source = DataManager.Options.PageBackgroundImageSource,
                            Aspect = Aspect.AspectFill,
                        }, 0, 0);

                        backgroundGrid.Children.Add(eventGrid);

                        Content = backgroundGrid;
                    }
                    else
                    {
                        Content = eventGrid;
                    }
                }
                else if (_events != null)
                {
                    if (DataManager.Options.PageBackgroundImageSource != null)
                    {
                        // Same layering as the user page, without the button row.
                        var backgroundGrid = new Grid();

                        backgroundGrid.Children.Add(new Image
                        {
                            Source = DataManager.Options.PageBackgroundImageSource,
                            Aspect = Aspect.AspectFill,
                        }, 0, 0);

                        backgroundGrid.Children.Add(mainGrid);

                        Content = backgroundGrid;
                    }
                    else
                    {
                        Content = mainGrid;
                    }
                }                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lets the user pick a photo, video or file, uploads it with metadata tied to the current
        /// user and ItemId 0, and then puts the new row at the top of the list.
        /// </summary>
        async void Btn_AddDoc_Clicked(object sender, EventArgs e)
        {
            if (isUploading)
                return;

            var upload = await MediaController.GetFileUserActionAsync(DataManager, "Photos", "Videos", "Files");

            if (upload != null)
            {
                Documents doc = new Documents
                {
                    MultiUserId = DataManager.MultiUser.MultiUserId,
                    FileName = upload.FileName,
                    FileExtension = upload.FileExtention,
                    ItemId = 0,
                    DocumentType = "Attachment",
                    CreateId = DataManager.MultiUser.MultiUserId
                };

                // A null result means the upload failed; anything else carries the new document's
                // Id.
                var docid_result = await MediaController.UploadFileDocApi(DataManager, upload, "documents", doc);
                                
                if (docid_result != null)
                {
                    // The stored name joins the name and extension with a dot: "scan" and "pdf"
                    // become "scan.pdf".
                    newDocs.Add(new Documents
                    {
                        DocumentId = docid_result.Id,
                        FileName = $"{upload.FileName}.{upload.FileExtention}",
                        MultiUserId = DataManager.MultiUser.MultiUserId,
                        ItemId = 0,
                        Active = 1,
                        DocumentType = "Attachment"
                    });

                    // The alert is not awaited, so the list updates while it is still on screen.
                    DisplayAlert("Success", "Document uploaded", "Close");

                    Device.BeginInvokeOnMainThread(() => {
                        lv_Documents.ItemsSource = null;

                        // Inserted at index 0 so the newest upload is on top. _documents is left
                        // unchanged, so paging and the infinite-scroll check still work only on
                        // loaded documents.
                        l_DocsToRender.Insert(0, new DocListViewItem {
                            DocId = docid_result.Id,
                            FileName = $"{upload.FileName}.{upload.FileExtention}",
                        });

                        lv_Documents.ItemsSource = l_DocsToRender;

                        // After an upload to an empty page, the list is shown and every Label in
                        // mainGrid is hidden, including the empty notice.
                        lv_Documents.IsVisible = true;
                        foreach (var notice in mainGrid.Children.OfType<Label>())
                            notice.IsVisible = false;
                    });
                }
                else
                {
                    DisplayAlert("Failed", "Document Failed to upload", "Close");
                }
            }
        }

        /// <summary>
        /// Expects rowContainer to be set and placed in a Grid that has a Label child. The matching
        /// document must already be the last entry in newDocs, because the row's ClassId is taken
        /// from it.
        /// </summary>
        void AddRowToList(FileUpload upload)
        {
            Device.BeginInvokeOnMainThread(() => 
            {
                rowContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

                Grid row = new Grid
                {
                    ClassId = newDocs?.Last().DocumentId.ToString(),
                    BackgroundColor = Color.AliceBlue,
                    Padding = new Thickness(10, 0, 0, 0),
                    Children =
                    {
                        new Label
                        {
                            TextColor = DataManager.Options.DarkText,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Start,
                            Text = $"{ upload.FileName }.{ upload.FileExtention }"
                        },
                        new BoxView
                        {
                            HeightRequest = 1,
                            BackgroundColor = DataManager.Options.PageBackground,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.End
                        }
                    }
                };

                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    // The id kept as a string in ClassId is matched back to the document when the
                    // row is tapped.
                    var doc = newDocs.LastOrDefault(l => l.DocumentId.ToString() == row.ClassId);

                    if (doc != null)
                        OpenDocument(doc);
                };

                row.GestureRecognizers.Add(tap);

                // Each call adds a 50-unit row at rowId and then advances it, so rows stack in
                // call order.
                rowContainer.Children.Add(row, 0, rowId);
                rowId++;

                ((Label)((Grid)rowContainer.Parent).Children.FirstOrDefault(f => f is Label)).IsVisible = false;
            });
        }

        void OpenDocument(Documents document) 
        {
            // Opens the document in its own page; PushAsync is not awaited.
            var destinationPage = new ViewDocument(DataManager, document);
            Navigation.PushAsync(destinationPage);
        }

        void DisplayNotice()
        {
            // Shown when GetDocumentsComplete fails. It replaces the page content with mainGrid
            // plus the notice, leaving out the add button and background image.
            Device.BeginInvokeOnMainThread(() =>
            {
                mainGrid.Children.Add(new Label
                {
                    Text = "There are no documents attached.",
                    TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(20,0)
                }, 0, 0);

                Content = mainGrid;
            });
        }

        // Used to show the document filname in the list on My Documents, Event Documents
        internal class ListViewRow : ViewCell
        {
            public ListViewRow()
            {
                Label fileNameLabel = new Label
                {
                    BackgroundColor = Color.White,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(20, 0, 0, 0),
                };

                // Binds to DocListViewItem.FileName, the only text shown per row.
                fileNameLabel.SetBinding(Label.TextProperty, "FileName");

                View = fileNameLabel;
            }
        }

        /// <summary>
        /// The row model. DocId builds the download name and drives the infinite-scroll end check,
        /// and FileName is displayed.
        /// </summary>
        class DocListViewItem
        {
            public int DocId { get; set; }
            public string FileName { get; set; }
        }
    }
}
