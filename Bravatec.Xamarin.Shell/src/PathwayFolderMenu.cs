/*
 * Builds a two-column tile menu for one level of pathway folders in a pathway group: either the
 * group's root folders or the children of a chosen folder. The constructor picks the folders,
 * sizes the grid and builds a fixed header whose back area pops the navigation stack. Tiles are
 * built only once the menu appears and passes in its renderer. Tile creation first fetches, for
 * each configured action type, the user's viewed resources, courses, event results and
 * authorisation assigns into the shared DataManager. A main-thread timer then lays out tiles whose
 * progress bars are scored against that data, and tapping a tile pushes a deeper folder menu, a
 * category menu or a carousel.
 */
namespace Bravatec.Xamarin.Shell
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using Bravatec.Xamarin.Forms;
  using Bravatec.Xamarin.Forms.Menu;
  using FFImageLoading.Forms;
  using PathwayFolder = Bravatec.Core.Models.Api.Pathway.PathwayFolder;
  using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;
  using global::Xamarin.Forms;

  /// <summary>
  /// One instance covers one menu level. Opening a folder creates a new instance with the same
  /// DataManager and action type list, so user data fetched into the DataManager is shared across
  /// levels.
  /// </summary>
  public class PathwayFolderMenu : MenuData
  {
    /// <summary>
    /// Shared data source and API client. This class both reads its folder, item and icon lists and
    /// writes the fetched user progress lists back into it.
    /// </summary>
    public DataManager dm;
    /// <summary>
    /// Renderer handed over by the appear handler. It stays null until then, and CreateTiles
    /// returns early while it is null.
    /// </summary>
    Bravatec.Xamarin.Forms.Menu.Menu _currentMenu;
    /// <summary>
    /// Folders chosen in the constructor for this level, later filtered again by parent when tiles
    /// are made.
    /// </summary>
    List<PathwayFolder> l_PathwayFoldersToDraw = new List<PathwayFolder>();
    /// <summary>
    /// Action types that decide which user data CreateTiles fetches. Each entry adds exactly one to
    /// the counter that the tile timer waits on.
    /// </summary>
    public List<string> l_ActionTypes = new List<string>();
    PathwayGroups pg_Current;
    /// <summary>
    /// Resolves the page on top of the navigation stack. It is null when there is no main page
    /// navigation, the main page itself when the stack is null or empty, and otherwise the last
    /// pushed page.
    /// </summary>
    public static Page CurrentPage => Application.Current.MainPage?.Navigation switch
    {
      null => null,
      not null when Application.Current.MainPage.Navigation.NavigationStack == null || Application.Current.MainPage.Navigation.NavigationStack.Count == 0 => Application.Current.MainPage,
      _ => Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault()
    };
    /// <summary>
    /// Null on the group's top level. When set, tiles get an extra row holding a progress bar and
    /// the header shows this folder's name.
    /// </summary>
    PathwayFolder pf_Folder;
    /// <summary>
    /// Filled only by the "Event" case in CreateTiles. While it stays empty, every Event item under
    /// a tile is dropped from that tile's total.
    /// </summary>
    List<EventConfig> l_CurrentEventConfig = new List<EventConfig>();

    public PathwayFolderMenu(DataManager dataManager, List<string> l_Actions, PathwayGroups p_PathGroup, PathwayFolder pf)
    {
      dm = dataManager;
      pf_Folder = pf;
      pg_Current = p_PathGroup;
      // ToList makes a private copy, so later changes to the caller's list do not alter the count
      // the timer compares against.
      l_ActionTypes = l_Actions.ToList();

      Title = "";
      HasNavigationBar = false;
      HasFooter = false;
      BackgroundColor = dm.Options.PathwayBackgroundColor;

      //CHK if we have any folders to draw
      if(pf_Folder == null)
      {
        //GET folders with no parent and the current pathway group id
        l_PathwayFoldersToDraw = dm.l_PathwayFolders.Where(w => w.Parent_Id.HasValue == false && w.Pathway_Group_Id == p_PathGroup.Id).ToList();
      }
      else
      {
        //GET folders with the parent id of the selected folder. Used to display sub -folders
        l_PathwayFoldersToDraw = dm.l_PathwayFolders.Where(w => w.Parent_Id == pf_Folder.Id && w.Pathway_Group_Id == p_PathGroup.Id).ToList();
      }

      // One row per pair of folders, rounding a half row up. For example, 5 folders give 2.5 and
      // then 3 rows, 4 folders give 2, and 0 folders give no rows.
      decimal d_Rows = Math.Round((decimal)l_PathwayFoldersToDraw.Count / 2, 0, MidpointRounding.AwayFromZero);

      //DEFINE Column
      Columns.Add(new ColumnDefinition
      {
        Width = new GridLength(1, GridUnitType.Star)
      });

      //DEFINE 2nd Column
      Columns.Add(new ColumnDefinition
      {
        Width = new GridLength(1, GridUnitType.Star)
      });

      // The decimal loop variable only counts up to d_Rows; every row gets an equal star height.
      for(decimal i_AddRow = 0; i_AddRow < d_Rows; i_AddRow++)
      {
        //DEFINE Row
        Rows.Add(new RowDefinition
        {
          Height = new GridLength(1, GridUnitType.Star)
        });
      }

      // define the size of the group grid rows.
      RowTemplate = new RowDefinition { Height = new GridLength(dataManager.Options.PathwayGroupTemplateHeight, GridUnitType.Absolute) };
      Margin = 0;
      Padding = 10;
      ColumnSpacing = 10;
      RowSpacing = 10;
      RenderOnCreation = false;

      //SET background if it is defined in CMS
      if(dataManager.Options.PathwayBackgroundImage != null)
      {
        // Only replaces the look when an image is configured; otherwise the background colour set
        // above is all that shows.
        BackgroundImage = dataManager.Options.PathwayBackgroundImage;
      }

      //PREP the header layout
      Grid header = new Grid
      {
        HeightRequest = 150
      };

      //ASSIGN two rows for header
      header.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(4, GridUnitType.Star) });
      // Row 0 (4 parts) holds the back arrow, the folder label, the tap box and the group icon,
      // because these are added without a row. Row 1 (3 parts) holds the group description.
      header.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });

      // A single pop returns to whatever page pushed this menu, which is the parent folder level
      // for sub-folders.
      TapGestureRecognizer handleGesture = new TapGestureRecognizer();
      handleGesture.Tapped += (sender, e) =>
      {
        //POP back to previous folder
        Application.Current.MainPage.Navigation.PopAsync();
      };

      //Layers the back icon, and then a transparrent box to make it clickable
      header.Children.Add(new Image() { Source = dataManager.Options.PathwayBackArrow, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Margin = 10 });
      // Shows the current folder's name beside the back arrow, or "Groups" on the top level.
      header.Children.Add(new Label()
      {
        Text = pf != null ? pf.Description : "Groups",
        Margin = new Thickness(30, 15, 0, 0),
        FontSize = dataManager.Options.SmallTextSize,
        TextColor = dataManager.Options.PathwayBackNavColour,
        HorizontalOptions = LayoutOptions.Start,
        VerticalOptions = LayoutOptions.Start
      });
      // Added after the arrow and label so it sits on top of both. Its 90 by 50 area is what
      // receives the back tap.
      var vg = new BoxView { BackgroundColor = Color.Transparent, HeightRequest = 50, WidthRequest = 90, HorizontalOptions = LayoutOptions.Start };
      header.Children.Add(vg);
      vg.GestureRecognizers.Add(handleGesture);

      //Layers the pathway group icon, and then the label
      header.Children.Add(new Image() { Source = dataManager.Options.PathwayIcon, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.CenterAndExpand, Aspect = Aspect.AspectFit, Margin = new Thickness(100, 15, 100, 0), HeightRequest = 100 });
      // Added with column 0, row 1, placing the group description under the icon.
      header.Children.Add(new Label()
      {
        Text = p_PathGroup.Description,
        Margin = new Thickness(15, 0),
        FontSize = dataManager.Options.LargeTextSize + 2,
        TextColor = dataManager.Options.PathwayBackNavColour,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
        HorizontalTextAlignment = TextAlignment.Center,
        FontFamily = dataManager.Options.TextFamily
      }, 0, 1);

      HasHeader = true;
      // The 150 header row matches the header grid's HeightRequest.
      HeaderRow = new RowDefinition() { Height = 150 };
      FixedHeader = true;
      Header = header;

      //HANDLE the tiles when it is rendered
      AppearEventHandlers.Add((sender, e) =>
      {
        // The menu must be stored before CreateTiles runs, because CreateTiles returns at once
        // when no menu is known. Each time this handler fires, the tiles are rebuilt.
        _currentMenu = e.Menu;
        CreateTiles(l_PathwayFoldersToDraw);
      });
    }

    /// <summary>
    /// Fetches the user data each action type needs, then waits on a timer before building the
    /// tiles. The order matters: CreateTileContent reads the lists filled here to score each tile's
    /// progress.
    /// </summary>
    void CreateTiles(List<PathwayFolder> l_Folders)
    {
      //MAKE sure the renderer has been passed in
      if(_currentMenu == null)
      {
        return;
      }

      // Set while the course list is being filled, and checked together with an empty list when
      // deciding whether to fetch.
      bool b_InUse = false;
      // Every branch of the switch adds one, including failures and unknown types, so the timer
      // condition can be met.
      int i_TypesCalled = 0;
      foreach(string s_Action in l_ActionTypes)
      {
        switch(s_Action)
        {
          //USER has viewed resources 
          case "Resource":
            // Blocks on the API call through .Result. A null payload is replaced with an empty
            // list so later FirstOrDefault lookups have a list to search.
            var l_Self_Resources = Task.Run(async () => await dm.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>>("/v1/bookshelf/MultiUserResourcesViewed", RequestMethod.Get)).Result;
            //PASS resource ids to the data manager
            dm.l_ResourceIdsViewed = l_Self_Resources.Item2 ?? new List<GetMultiUserResourcesViewedResult>();
            i_TypesCalled++;
            break;
          case "Resource Category":
            // Uses the same endpoint as "Resource". When both types are configured, the second
            // call overwrites the first result with the same kind of data.
            var l_Category_Resources = Task.Run(async () => await dm.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>>("/v1/bookshelf/MultiUserResourcesViewed", RequestMethod.Get)).Result;
            //PASS resource ids to the data manager
            dm.l_ResourceIdsViewed = l_Category_Resources.Item2 ?? new List<GetMultiUserResourcesViewedResult>();
            i_TypesCalled++;
            break;
          //USER has completed an elearning or an ILT course (products id) OR an elearning (custom course ids)
          case "Elearning":
          case "Custom Elearning":
            // Courses are fetched only when the shared list is null or empty. A list filled by an
            // earlier menu level is reused without calling the API again.
            if(dm.l_PathwayValidProducts == null || (dm.l_PathwayValidProducts.Count == 0 && b_InUse == false))
            {
              b_InUse = true;
              // Creates the shared list when it is null, so the Add calls below have a target.
              dm.l_PathwayValidProducts ??= new List<ValidProduct>();
              var l_Courses = Task.Run(async () => await dm.api.CallApiAsync<ParentMultiUsersCourses>("/v1/courses/CoursesAndCustomCourseAssigned", RequestMethod.Get)).Result;
              if(l_Courses.Item1 == true)
              {
                // Product entries are marked by CustomCourseId 0. A product already in the list is
                // skipped, so repeat fetches add no duplicates.
                foreach(MultiUsersValidUsers_Employees_View vp in l_Courses.Item2.l_Products)
                {
                  if(dm.l_PathwayValidProducts.Count(c => c.ProductId == vp.ProductId) == 0)
                  {
                    // The percentage is rounded to a whole number with Math.Round's default
                    // midpoint rule before parsing. For example, 42.4 becomes 42.
                    dm.l_PathwayValidProducts.Add(new ValidProduct { ProductId = vp.ProductId, CustomCourseId = 0, CurrentStatus = vp.CurrentStatus, PercentageComplete = int.Parse(Math.Round(vp.PercentageComplete, 0).ToString()) });
                  }
                }
                b_InUse = false;

                // Custom course entries are marked by ProductId 0. A null percentage is stored as
                // 0.
                foreach(MultiUsersValidCustomCourses_View vp in l_Courses.Item2.l_CustomCourses)
                {
                  if(dm.l_PathwayValidProducts.Count(c => c.CustomCourseId == vp.CustomCoursesId) == 0)
                  {
                    dm.l_PathwayValidProducts.Add(new ValidProduct { ProductId = 0, CustomCourseId = vp.CustomCoursesId, CurrentStatus = vp.CurrentStatus, PercentageComplete = int.Parse(Math.Round((vp.PercentageComplete != null ? vp.PercentageComplete.Value : 0), 0).ToString()) });
                  }
                }
              }

              // Counted whether or not the course call succeeded; a failed call leaves the list as
              // it was.
              i_TypesCalled++;
            }
            else
            {
              i_TypesCalled++;
            }
            break;
          //USER has passed an event
          case "Event":
            //GET the events configs
            var g_Configs = Task.Run(async () => await dm.api.CallApiAsync<List<EventConfig>>("/v1/events/Config", RequestMethod.Get)).Result;
            //MAKE sure response is OK
            if(g_Configs.Item1 == false)
            {
              // A failed config call still counts as handled so tile creation in the timer below
              // can go ahead.
              i_TypesCalled++;
              // Skips the passed-events call. dm.l_EventCourseNamesPassed keeps whatever value it
              // had before.
              continue;
            }
            //PASS event config ids to the data manager
            l_CurrentEventConfig = g_Configs.Item2;

            // Runs only after the config call succeeded.
            var g_Events = Task.Run(async () => await dm.api.CallApiAsync<List<CreateEventCoursesNamesResult>>("/v1/events/EventsPassed", RequestMethod.Get)).Result;
            if(g_Events.Item1 == false)
            {
              i_TypesCalled++;
              continue;
            }
            //PASS event passed ids to the data manager
            dm.l_EventCourseNamesPassed = g_Events.Item2;
            i_TypesCalled++;
            break;
          //USER has completed an authorisation
          case "Authorisations":
            //ASSIGN user auths and groups
            var l_GroupsAuthsAndAssigns = Task.Run(async () => await dm.api.CallApiAsync<GroupsAuthsAndAssigns>("/v1/authorisations/GroupsAuthsAndAssigns", RequestMethod.Get)).Result;
            //PASS resource ids to the data manager
            if(l_GroupsAuthsAndAssigns.Item1 == true)
            {
              // Assigns are replaced only on a successful response; otherwise the earlier value
              // stays in the DataManager.
              dm.l_UserAssigns = l_GroupsAuthsAndAssigns.Item2.l_AuthAssigns;
            }

            i_TypesCalled++;
            break;
          // "Appraisals", "AuthorisationGroups" and "Label" fetch nothing here.
          // "AuthorisationGroups" progress is scored from the assigns loaded by the
          // "Authorisations" case.
          case "Appraisals":
            //APPRAISALS not currently used
            i_TypesCalled++;
            break;
          //USER has taken part in an authorisation group
          case "AuthorisationGroups":
            //HANDLED HERE we have all auth assigns taking in this authorisation group #task1629
            i_TypesCalled++;
            break;
          case "Label":
            //NO status to record
            i_TypesCalled++;
            break;
          // Unlisted action types still count, so the wait below can finish.
          default:
            i_TypesCalled++;
            break;
        }
      }

      //WAIT until the api calls are done and then generate the tiles
      Device.StartTimer(TimeSpan.FromSeconds(0.5d), () =>
     {
       // The timer re-checks every half second and keeps running until every action type has
       // incremented the counter.
       if(i_TypesCalled < l_ActionTypes.Count)
      {
         // Returning true reschedules the check for another half second.
         return true;
       }

       List<MenuTile> l_MenuTiles = new List<MenuTile>();

       //UPDATE the tiels by the latest folder
       var pf_Parent = dm.l_PathwayFolders.FirstOrDefault(w => w.Pathway_Group_Id == pg_Current?.Id && w.Parent_Id == 0);
       //ASSIGN the currently selected folder as the parent, (folder available was null)
       if(pf_Parent == null)
       {
         // When the group has no folder whose parent id is 0, the folder opened for this level
         // becomes the parent.
         pf_Parent = pf_Folder;
       }

       // On the top level, pf_Folder is null, so the parent id is null and the root folders (no
       // Parent_Id) match. On a sub-folder level, the opened folder's children match, as long as
       // no parent-0 folder was found above.
       foreach(PathwayFolder pf in l_Folders.Where(w => w.Parent_Id == pf_Parent?.Id))
       {
         // A missing icon leaves the tile image without a source.
         var icon = dm.l_PathwayIcons.FirstOrDefault(f => f.Id == pf?.Icon_Id);
         l_MenuTiles.Add(LayoutTile(this, pf, icon));
       }
       // Tiles and MenuData must be set before SetupPage and CreateMenuLayout, which come after
       // them in this order.
       Tiles = l_MenuTiles;

       _currentMenu.MenuData = this;

       MenuContainerPage.SetupPage(_currentMenu, dm.Options, this, dm);

       _currentMenu.CreateMenuLayout();

       // Returning false stops the timer once the layout is built.
       return false;
     });
    }

    /// <summary>
    /// Builds a tappable tile for one folder. The tap handlers and the visual content are created
    /// from the same folder, and the folder description doubles as the tile token.
    /// </summary>
    public MenuTile LayoutTile(PathwayFolderMenu layout, PathwayFolder tileName, PathwayIcon icon)
    {
      Color color = Color.White;
      var menuTile = new MenuTile
      {
        IsButton = true,
        Token = tileName.Description,
        ButtonClickEvents = GenerateButtonClicks(tileName, layout),
        CanScroll = false,
        IsVisible = true
      };

      // The content is created after the tile object so the tile can be passed into
      // CreateTileContent.
      menuTile.Content = CreateTileContent(menuTile, tileName, color, tileName.Description, icon, dm.Options);

      return menuTile;
    }

    //CREATE the clickable tiles
    public List<EventHandler> GenerateButtonClicks(PathwayFolder tileName, PathwayFolderMenu layout)
    {
      //CREATE Event handler list.
      List<EventHandler> eventHandlers = new List<EventHandler>
      {
        //HANDLE the click events for the button
        (sender, e) =>
        {
          // The tap is recorded before any navigation is queued.
          dm.RecordActivity(EventHub.ButtonClickId, "Menu Button - " + tileName.Description);
          Device.BeginInvokeOnMainThread(() =>
          {
            // Navigation runs on the main thread. The page on top is re-enabled before the next
            // page is pushed.
            CurrentPage.IsEnabled = true;
            //CHECKS for child folders
            if(dm.l_PathwayFolders.Count(c => c.Parent_Id == tileName.Id) > 0)
            {
              // A folder with child folders opens another folder menu one level deeper, keeping
              // the same action types and group.
              Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Forms.Menu.Menu(new PathwayFolderMenu(dm, l_ActionTypes, pg_Current, tileName), dm));
            }
            else
            {
              // Without child folders, only items placed directly in the folder that carry a
              // category are considered.
              var l_items = dm.l_PathwayItems.Where(w => w.Pathway_Group_Id == tileName.Pathway_Group_Id && w.Parent_Id == tileName.Id && w.Category_Id != null).ToList();

              if(l_items.Count > 0)
              {
                // GroupBy with First keeps one id per category. For example, items in categories
                // 3, 3 and 5 give [3, 5].
                var l_PCIds = l_items.GroupBy(g => g.Category_Id).Select(s => s.First().Category_Id.Value).ToList();
                var l_PC = dm.l_PathwayCategories.Where(w => l_PCIds.Contains(w.Id)).ToList();

                //LOAD the select Pathway Category
                Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Forms.Menu.Menu(new PathwayCategoryMenu(dm, l_PC, tileName, pg_Current), dm));
              }
              else
              {
                Page page = null;
                //LOAD the select Pathway Group
                page = new PathwayCarousel(dm, tileName, pg_Current, -1, false, "");
                Application.Current.MainPage.Navigation.PushAsync(page);
              }
            }
          });
        }
      };

      return eventHandlers;
    }

    /// <summary>
    /// Builds the visual content of one tile. On sub-folder levels it adds a progress bar scored
    /// against the user data that CreateTiles stored before tiles were built.
    /// </summary>
    public Frame CreateTileContent(MenuTile tile, PathwayFolder tileName, Color color, string id, PathwayIcon icon, Options options)
    {
      // this is the outer grid that defines the tile
      Grid layout = new Grid()
      {
        Margin = new Thickness(0),
        BackgroundColor = options.MainPathwayBGColor,
        RowSpacing = 0
      };
      // this inner grid is std for every tile
      layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(6, GridUnitType.Star) });
      // Icon and label rows share the height 6:3. The fixed 8-unit third row exists only on
      // sub-folder levels, where it holds the progress bar.
      layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });
      if(pf_Folder != null)
      {
        layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(8, GridUnitType.Absolute) });
      }
      // A single star column; the disabled button added next spans column 0 and rows 0 to 2.
      layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

      //DEFINE a button that takes up the entire tile
      var button = new Button
      {
        FontFamily = options.TextFamily,
        BackgroundColor = Color.Transparent,
        ClassId = "colorView",
        CornerRadius = 0,
        IsEnabled = false,
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        VerticalOptions = LayoutOptions.CenterAndExpand,
      };
      //ADD button to the first position of the gird
      layout.Children.Add(button, 0, 1, 0, 3);

      // Sized to 70 percent of the configured row height and placed in row 0 by default, above the
      // label in row 1.
      CachedImage cachedImage = new CachedImage
      {
        Source = icon?.CDN_Address,
        HeightRequest = options.PathwayGroupTemplateHeight * 0.7,
        WidthRequest = options.PathwayGroupTemplateHeight * 0.7,
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        VerticalOptions = LayoutOptions.EndAndExpand,
        Margin = new Thickness(0, 5, 0, 0),
        Aspect = Aspect.AspectFit
      };
      layout.Children.Add(cachedImage);

      layout.Children.Add(
          new Label
          {
            Text = tileName.Description.ToUpper(),
            Margin = new Thickness(2, 5, 2, 0),
            ClassId = id,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = options.DarkText,
            FontSize = options.PrimaryTextSize,
            FontFamily = options.TextFamily,
            LineBreakMode = LineBreakMode.WordWrap
          }, 0, 1);

      // Empty until the tile's progress reaches its total, when the branding check below can
      // assign a source.
      CachedImage cachedTickImage = new CachedImage
      {
        Source = "",
        HeightRequest = 35,
        WidthRequest = 35,
        HorizontalOptions = LayoutOptions.End,
        VerticalOptions = LayoutOptions.Start,
        Margin = new Thickness(0, 10, 10, 0),
        Aspect = Aspect.AspectFit
      };
      layout.Children.Add(cachedTickImage);

      // Tiles in groups the user does not belong to are only dimmed here; their tap handlers are
      // unchanged.
      if(pg_Current.IsUserMember == false)
      {
        layout.Opacity = 0.5;
      }

      if(pf_Folder != null)
      {
        // Items directly inside the tapped folder within the current folder's group.
        var l_ItemIds = dm.l_PathwayItems.Where(w => w.Parent_Id == tileName.Id && w.Pathway_Group_Id == pf_Folder?.Pathway_Group_Id)?.ToList();

        int i_TotalResources = l_ItemIds.Count;
        // A folder with no items of its own is scored on the items of its direct child folders,
        // one level deep only.
        if(i_TotalResources == 0)
        {
          foreach(PathwayFolder pf in dm.l_PathwayFolders.Where(w => w.Parent_Id == tileName.Id && w.Pathway_Group_Id == pf_Folder?.Pathway_Group_Id).ToList())
          {
            l_ItemIds.AddRange(dm.l_PathwayItems.Where(w => w.Parent_Id == pf.Id && w.Pathway_Group_Id == pf_Folder?.Pathway_Group_Id).ToList());
          }
          i_TotalResources = l_ItemIds.Count;
        }

        // Shrinks the total for items the user cannot take. An Elearning item counts only if a
        // stored product or custom course id matches its data. An Event item counts only if a
        // config matches its course and each site, position and division is 0 or equals the
        // user's. Resource items stay in the total.
        foreach(PathwayItem items in l_ItemIds)
        {
          switch(items.Action)
          {
            case "Elearning":
            case "Custom Elearning":
              //CHK if the user has this course
              if(dm.l_PathwayValidProducts.Count(c => c.ProductId.ToString() == items.Action_Data.ToString() || c.CustomCourseId.ToString() == items.Action_Data) == 0)
              {
                i_TotalResources--;
              }
              break;
            case "Event":
              //CHK if the user has an event conifg
              if(l_CurrentEventConfig.Count(c => c.EventCourseNameId.ToString() == items.Action_Data.ToString()
              && (c.SiteId == 0 || (dm.MultiUser.SiteId != null && c.SiteId == dm.MultiUser.SiteId))
              && (c.PositionId == 0 || (dm.MultiUser.PositionId != null && c.PositionId == dm.MultiUser.PositionId))
              && (c.DivisionId == 0 || (dm.MultiUser.DivisionId != null && c.DivisionId == dm.MultiUser.DivisionId))) == 0)
              {
                i_TotalResources--;
              }
              break;
            //this no logger counted towards the total and number complete. Authorisation groups are still concidered in the viewed logic snippet
            case "Resource":
              break;
          }
        }

        // Scores one point per finished item. Resource Category items and unlisted actions never
        // score.
        double d_Progress = 0;
        foreach(PathwayItem items in l_ItemIds)
        {
          switch(items.Action)
          {
            case "Resource":
              if(dm.l_ResourceIdsViewed.FirstOrDefault(f => f.ResourceId.ToString() == items.Action_Data) != null)
              {
                d_Progress++;
              }
              break;
            case "Elearning":
            case "Custom Elearning":
              // A Custom Elearning item matches only custom course entries, and other Elearning
              // items match only product entries, compared as strings against the item's data.
              var eLearning = dm.l_PathwayValidProducts.FirstOrDefault(f => items.Action == "Custom Elearning" ? (f.ProductId == 0 && f.CustomCourseId.ToString() == items.Action_Data) : (f.CustomCourseId == 0 && f.ProductId.ToString() == items.Action_Data));
              if(eLearning != null)
              {
                // Products need the status "Complete", while custom courses need "Pass".
                if(eLearning.CustomCourseId == 0 && eLearning.CurrentStatus == "Complete")
                {
                  d_Progress++;
                }
                else if(eLearning.CustomCourseId > 0 && eLearning.CurrentStatus == "Pass")
                {
                  d_Progress++;
                }
              }
              break;
            case "Authorisations":
              if(dm.l_UserAssigns.FirstOrDefault(f => f.AuthorisationId.ToString() == items.Action_Data && f.SelfAuthDate != null && f.AuthorisedDate != null) != null)
              {
                d_Progress++;
              }
              break;
            case "AuthorisationGroups":
              // Counts this group's assigns that still lack a self-auth or authorised date. A
              // group with no assigns at all also gives 0 and scores a point.
              int i_Count = dm.l_UserAssigns.Where(f => f.AuthorisationGroupID.ToString() == items.Action_Data).ToList().Count(c => c.SelfAuthDate == null || c.AuthorisedDate == null);

              if(i_Count == 0)
              {
                d_Progress++;
              }

              break;
            case "Event":
              if(dm.l_EventCourseNamesPassed.FirstOrDefault(f => f.EventCourseNamesId.ToString() == items.Action_Data) != null)
              {
                d_Progress++;
              }
              break;
            case "Resource Category":
              break;
          }
        }

        double d_ColWidth = 0;
        if(i_TotalResources > 0)
        {
          d_ColWidth = (d_Progress / i_TotalResources);
          if(d_ColWidth > 0)
          {
            d_ColWidth = d_ColWidth * 100;
          }
        }

        // A 10-high outer grid in the tile's third row, holding a grey inner grid.
        var l_Items = new Grid
        {
          Padding = 0,
          RowSpacing = 0,
          ColumnSpacing = 0,
          Margin = new Thickness(0),
          HorizontalOptions = LayoutOptions.FillAndExpand,
          HeightRequest = 10
        };

        var l_InnerGrid = new Grid
        {
          Padding = 0,
          RowSpacing = 0,
          ColumnSpacing = 0,
          BackgroundColor = options.LightGrey,
        };
        // Both column widths are set below, depending on progress.
        l_InnerGrid.ColumnDefinitions.Add(new ColumnDefinition
        {
        });
        l_InnerGrid.ColumnDefinitions.Add(new ColumnDefinition
        {
        });

        // The first BoxView sits in column 0 as the filled part; the second, in column 1, is the
        // grey remainder.
        l_InnerGrid.Children.Add(new BoxView
        {
          BackgroundColor = options.Primary
        });

        l_InnerGrid.Children.Add(new BoxView
        {
          BackgroundColor = options.LightGrey
        }, 1, 0);

        l_Items.Children.Add(l_InnerGrid);
        // Row 2 is the fixed 8-unit row added only for sub-folder levels.
        layout.Children.Add(l_Items, 0, 2);

        //IF Progress is zero then we have no resurce viewed or elearning completed
        if(d_Progress == 0 || i_TotalResources == 0)
        {
          // With no progress or nothing to count, the filled column gets zero width and the bar
          // shows all grey.
          l_InnerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Absolute);
          l_InnerGrid.ColumnDefinitions[1].Width = new GridLength(100, GridUnitType.Star);
        }
        else
        {
          // Star widths split the bar in proportion. For example, 3 done of 4 gives 3* against 1*,
          // which fills 75 percent.
          l_InnerGrid.ColumnDefinitions[0].Width = new GridLength(d_Progress, GridUnitType.Star);

          // Progress can exceed the total because the total dropped unavailable items while
          // scoring still counts them. Any such case shows a full bar, and the tick appears only
          // for one branding name.
          if(d_Progress >= i_TotalResources)
          {
            l_InnerGrid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Absolute);
            if(dm.Options.BrandingName == "Novus")
            {
              cachedTickImage.Source = "https://cdn.vendor.example/apps/shell/tick.png";
            }
          }
          else
          {
            // The remaining items take the rest of the bar.
            l_InnerGrid.ColumnDefinitions[1].Width = new GridLength(i_TotalResources - d_Progress, GridUnitType.Star);
          }
        }
      }

      // Wraps the grid in a shadowed frame with a 6 margin, which spaces tiles apart beyond the
      // grid spacing.
      return new Frame
      {
        HasShadow = true,
        Margin = 6,
        BackgroundColor = Color.FromHex("FAFAFA"),
        Padding = 0,
        Content = layout
      };
    }

    /// <summary>
    /// Trims the navigation stack and then pushes the given page on the main thread. A null page
    /// does nothing.
    /// </summary>
    public void NavigatePage(Page page)
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        if(page == null)
        {
          return;
        }

        // Copies the stack, because popping pages changes it while it is being walked.
        List<Page> list = CurrentPage.Navigation.NavigationStack.ToList();

        //just in case!
        if(list.Count > 1)
        {
          // The first entry is left out of the copy, so the root page is never popped.
          list.RemoveAt(0);

          foreach(Page page2 in list)
          {
            // Popping stops on reaching MenuInstance, so that page and those below it stay.
            if(MenuInstance != null && page2 == MenuInstance)
            {
              break;
            }
            page2.Navigation.PopAsync(false);
          }
        }

        // The new page is pushed with animation, while the pops above ran without it.
        CurrentPage.Navigation.PushAsync(page, true);
      });
    }
  }
}
