/*
 * A StackPanel that builds a playlist sidebar of ViewItem rows from the static PlaylistList table
 * and a PlaylistManager. For each category it adds a root row followed by that category's built-in
 * playlist rows, then one row per UserPlaylist in the manager, and finally an "add list" row.
 * PlaylistLoad must run after playlistManager is assigned, and it subscribes to the manager's
 * OnAdd and OnRemove events so that user rows are inserted before the add row or removed as the
 * manager changes. Clicking a row sets SelectedItem, whose change callback repaints every row's
 * highlight, and then raises SelectedItemChanged. Create, rename, delete and collapse actions are
 * queued through Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NewPlaylist;
using System.Windows;


namespace TelbeLor.style
{
    class PlayListView : StackPanel
    {
        /// <summary>
        /// Must be assigned before PlaylistLoad. When it is null, PlaylistLoad leaves the panel
        /// empty, and SetDefaultPlaylist and SetAirRecordPlaylist return without doing anything.
        /// </summary>
        public PlaylistManager playlistManager;

        #region DependencyProperty
        public static readonly DependencyProperty ItemSourceProperty =
            DependencyProperty.Register("ItemSource", typeof(object), typeof(PlayListView), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The metadata is built from a change callback only, so the default value is null and
        /// OnSelectedItemChange runs only when a different Playlist reference is stored.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(Playlist), typeof(PlayListView), new FrameworkPropertyMetadata(OnSelectedItemChange));


        public object ItemSource
        {
            get { return GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        public Playlist SelectedItem
        {
            get { return (Playlist)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        #endregion

        #region SelectedItemChanged

        public delegate void SelectedItemChangeEvent(object sender);
        /// <summary>
        /// A plain public delegate field, not an event. It receives the clicked ViewItem rather
        /// than the playlist, and is invoked by ViewItem_MouseDown and SetYouTubeSelectedItem.
        /// </summary>
        public SelectedItemChangeEvent SelectedItemChanged;//属性变更事件

        private static void OnSelectedItemChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The is test also rejects null, so the null comparison in front of it adds nothing.
            if (null != sender && sender is PlayListView)
            {
                var temp = (PlayListView)sender;
                temp.SelectedItemChange(e);
            }
        }

        /// <summary>
        /// Repaints every row against the new selection. The matching row gets the "down" brush,
        /// white text and a zeroed counter. Every other row with a playlist gets a transparent
        /// background and a text colour chosen by its row type.
        /// </summary>
        protected virtual void SelectedItemChange(DependencyPropertyChangedEventArgs e)
        {
            var newPlaylist = e.NewValue as Playlist;

            // The loop casts each child to ViewItem, so the panel must hold only ViewItem
            // children.
            foreach (ViewItem item in this.Children)
            {
                // Root and add-list rows have a null ItemSource, so this method never touches them
                // and they keep whatever background they were given at load.
                if (item.ItemSource != null)
                {
                    // Rows are matched by reference to the Playlist object returned by the
                    // manager, not by name.
                    if (item.ItemSource == newPlaylist)
                    {
                        item.NewInfoGrid.Visibility = Visibility.Hidden;
                        item.CountGrid.Visibility = Visibility.Visible;
                        item.NumberText.Text = "0";

                        item.Background = (ImageBrush) FindResource("ViewItem_Down_Color");
                        item.NameText.Foreground = Brushes.White;
                    }
                    else
                    {
                        item.Background = Brushes.Transparent;
                        if (item.ItemType == ViewItem.EnumListType.UserType)
                        {
                            item.NameText.Foreground = (Brush) FindResource("UserTypeViewItem_Color");
                        }
                        else
                        {
                            item.NameText.Foreground = (Brush)FindResource("DefaultViewItem_Color");
                        }
                    }
                }
            }
        }
        #endregion

        #region ViewItem_MouseDown
        /// <summary>
        /// Also called from code with a null MouseButtonEventArgs (SetDefaultPlaylist,
        /// SetAirRecordPlaylist, playlistManager_OnRemove); the args are never read, so null is
        /// accepted.
        /// </summary>
        public void ViewItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var temp = sender as ViewItem;
            if (temp == null) return;

            // Only root rows carry cateDefine, so this blocks clicks on non-selectable category
            // headers (FAVORITES and PLAYLISTS in the table). Built-in and user rows have a null
            // cateDefine and always pass.
            if (temp.cateDefine != null && ! temp.cateDefine.AllowSelected)
            {
                return;
            }

            // Clicking the row that is already selected neither resets SelectedItem nor raises
            // SelectedItemChanged.
            if (SelectedItem != temp.ItemSource)
            {
                SelectedItem = temp.ItemSource;
                if (SelectedItemChanged != null)
                {
                    SelectedItemChanged(temp);
                }
            }
        }
        #endregion

        #region 添加元素
        /// <summary>
        /// Handles a category header's hide/show click. It works only for categories with
        /// AllowCollapse set, and it toggles every row whose playlistDefine appears in that
        /// category's Playlist list. The match relies on the rows holding the same PlaylistDefine
        /// instances that PlaylistLoad took from PlaylistList.
        /// </summary>
        private void HideText_Click(object sender)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                var temp = sender as ViewItem;
                if (temp == null || temp.cateDefine == null || !temp.cateDefine.AllowCollapse) return;
                // IsDisplay true means the category is currently expanded, so this branch
                // collapses it and switches the link text to "Show_Text".
                if (temp.IsDisplay)
                {
                    foreach (var element in this.Children)
                    {
                        var item = element as ViewItem;
                        if (item != null && item.playlistDefine != null)
                        {
                            if (temp.cateDefine.Playlist.IndexOf(item.playlistDefine) >= 0)
                            {
                                // Collapsed gives up each row's space, so the category closes up.
                                item.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    temp.HideText.Text = PublicStaticParams.FindSourceValue("Show_Text");
                    temp.IsDisplay = false;
                }
                else if(!temp.IsDisplay)
                {
                    foreach (var element in this.Children)
                    {
                        var item = element as ViewItem;
                        if (item != null && item.playlistDefine != null)
                        {
                            if (temp.cateDefine.Playlist.IndexOf(item.playlistDefine) >= 0)
                            {
                                // Expanding sets the rows back to Visible and swaps the link text
                                // back to "Hide_Text".
                                item.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    temp.HideText.Text = PublicStaticParams.FindSourceValue("Hide_Text");
                    temp.IsDisplay = true;
                }
            }));
        }
        #endregion

        #region 添加列表
        /// <summary>
        /// Read from the application resources when the panel is constructed, and refreshed in
        /// LanguageChange. It serves both as the add row's idle text and as the value
        /// TextBox_LostFocus compares against to decide whether anything was typed.
        /// </summary>
        public string NewListName = Application.Current.FindResource("New_List_Text") as string;

        /// <summary>
        /// Clicking the add row puts its editable text block into edit mode; the actual creation
        /// happens when that box loses focus.
        /// </summary>
        private void NewList_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var temp = sender as ViewItem;
            if (temp == null) return;
            temp.NewListText.IsInEditMode = true;
        }

        /// <summary>
        /// Deferred with BeginInvoke. Text still equal to NewListName means nothing was entered.
        /// Whitespace-only text is rejected, a name the manager already resolves shows the
        /// "Msg_Dlg3_Text" dialog, and any other text is added as typed. In every case the box is
        /// reset to NewListName. The new row itself appears through playlistManager_OnAdd, not
        /// here.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                var temp = sender as EneditTextBlockUserControl;
                if (temp == null) return;

                if (!temp.Text.Equals(NewListName))
                {
                    if (string.IsNullOrWhiteSpace(temp.Text.Trim()))
                    {
                        temp.Text = NewListName;
                        return;
                    }

                    // Get by name finds built-in playlists too, so a name such as "Local Video"
                    // also counts as taken.
                    if (playlistManager.Get(temp.Text) != null)
                    {
                        PublicStaticParams.ShowMsgDlg(PublicStaticParams.FindSourceValue("Msg_Dlg3_Text"));
                        temp.Text = NewListName;
                        return;
                    }
                    playlistManager.Add(temp.Text);
                    temp.Text = NewListName;
                }
            }));
        }

        /// <summary>
        /// Deferred rename of a user row. If newValue already resolves in the manager, both
        /// TextFormat and Text are put back to oldValue; otherwise the playlist renames itself. The
        /// lookup does not exclude the playlist being renamed, so a newValue equal to its current
        /// name also shows the conflict dialog.
        /// </summary>
        private void Playlist_Rename(object sender, string oldValue, string newValue)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                var temp = sender as ViewItem;
                if (temp == null || temp.ItemSource == null) return;

                if (playlistManager.Get(newValue) != null)
                {
                    PublicStaticParams.ShowMsgDlg(PublicStaticParams.FindSourceValue("Msg_Dlg3_Text"));
                    temp.NameText.TextFormat = oldValue;
                    temp.NameText.Text = oldValue;
                    return;
                }

                // Only UserPlaylist instances are renamed; rows backed by other Playlist types
                // return here.
                var item = temp.ItemSource as UserPlaylist;
                if (item == null) return;

                item.Rename(newValue);
            }));
        }

        /// <summary>
        /// The sender here is the UserPlaylist itself, not a ViewItem. The row is taken off the
        /// panel later, by playlistManager_OnRemove, once the manager reports a successful removal.
        /// </summary>
        private void PlayListDelete(object sender)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                var temp = sender as UserPlaylist;
                if (temp == null) return;

                playlistManager.Remove(temp);

            }));
        }
        #endregion

        #region Load
        /// <summary>
        /// The static layout table: each category is a root row and each PlaylistDefine is a fixed
        /// row under it. The Display strings are read from Application resources when the class is
        /// first used, so those keys must already be loaded. Index encodes the row for
        /// LanguageChange: categories 1–3, and playlists carry their category number as the tens
        /// digit (11, 12, 21 ... 33). Ext lists the file extensions for the local lists.
        /// </summary>
        public static Dictionary<string, CategoryDefine> PlaylistList = new Dictionary<string, CategoryDefine>()
        {
            { 
                "FAVORITES", new CategoryDefine()
                {
                   Name = "FAVORITES",
                   Display = Application.Current.FindResource("Favorites_Text") as string,
                   AllowCollapse = true,
                   AllowSelected = false,
                   IsYoutuBe = false,
                   Index = 1,
                   Playlist = new List<PlaylistDefine>()
                   {
                        new PlaylistDefine()
                        {
                            // PlaylistName is the key that PlaylistLoad passes to
                            // playlistManager.Get to find the backing playlist for this row.
                            PlaylistName = "Favorites Video",
                            IcoPath = "../res/movies-light.png",
                            Display = Application.Current.FindResource("Movies_Text") as string,
                            Index = 11,
                            AllowEdit = false,
                            AllowAddFile = false,
                            AllowDeleteFile = false,
                            AllowDelete = false,
                            IsAudio = false,
                            IsDefault = false,
                            Ext = null                           
                        },

                        new PlaylistDefine()
                        {
                            PlaylistName = "Favorites Audio",
                            IcoPath = "../res/music-light.png",
                            Display = Application.Current.FindResource("Music_Text") as string,
                            Index = 12,
                            AllowEdit = false,
                            AllowAddFile = false,
                            AllowDeleteFile = false,
                            AllowDelete = false,
                            IsAudio = true,
                            IsDefault = false,
                            Ext = null
                        }
                   }
                }
            },

             { 
                "YouTube Music", new CategoryDefine()
                {
                   Name = "YouTube Music",
                   Display = Application.Current.FindResource("YouTube_Text") as string,
                   AllowCollapse = true,
                   AllowSelected = true,
                   IsYoutuBe = true,
                   Index = 2,
                   Playlist = new List<PlaylistDefine>()
                   {
                        new PlaylistDefine()
                        {
                            PlaylistName = "YouTube Video",
                            IcoPath = "../res/movies-light.png",
                            Display = Application.Current.FindResource("Videos_Text") as string,
                            Index = 21,
                            AllowEdit = false,
                            AllowAddFile = false,
                            AllowDeleteFile = true,
                            AllowDelete = false,
                            IsAudio = false,
                            IsDefault = false,
                            Ext = null                           
                        },

                        new PlaylistDefine()
                        {
                            PlaylistName = "YouTube Audio",
                            IcoPath = "../res/music-light.png",
                            Display = Application.Current.FindResource("Music_Text") as string,
                            Index = 22,
                            AllowEdit = false,
                            AllowAddFile = false,
                            AllowDeleteFile = true,
                            AllowDelete = false,
                            IsAudio = true,
                            IsDefault = false,
                            Ext = null
                        }
                   }
                }
            },

            { 
                "PLAYLISTS", new CategoryDefine()
                {
                   Name = "PLAYLISTS",
                   Display = Application.Current.FindResource("Playlists_Text") as string,
                   AllowCollapse = false,
                   AllowSelected = false,
                   IsYoutuBe = false,
                   Index = 3,
                   Playlist = new List<PlaylistDefine>()
                   {
                       new PlaylistDefine()
                       {
                           // Position matters here: SetDefaultPlaylist uses Playlist[0] (this
                           // entry) and SetAirRecordPlaylist uses Playlist[2], so reordering this
                           // list changes which rows those methods select.
                           PlaylistName = "Local Video",
                           IcoPath = "../res/movies-light.png",
                           Display = Application.Current.FindResource("Movies_Text") as string,
                           Index = 31,
                           AllowEdit = true,
                           AllowAddFile = true,
                           AllowDeleteFile = true,
                           AllowDelete = false,
                           IsAudio = false,
                           IsDefault = true,
                           Ext = General.GetVideoMediaFileExtensions()
                       },
                        new PlaylistDefine()
                       {
                           PlaylistName = "Local Audio",
                           IcoPath = "../res/music-light.png",
                           Display = Application.Current.FindResource("Music_Text") as string,
                           Index = 32,
                           AllowEdit = true,
                           AllowAddFile = true,
                           AllowDeleteFile = true,
                           AllowDelete = false,
                           IsAudio = true,
                           IsDefault = false,
                           Ext = General.GetAudioMediaFileExtensions()
                       },
                       new PlaylistDefine()
                       {
                           PlaylistName = "AirRecord",
                           IcoPath = "../res/airRecord-light.png",
                           Display = Application.Current.FindResource("AirRecord_Text") as string,
                           Index = 33,
                           AllowEdit = true,
                           AllowAddFile = false,
                           AllowDeleteFile = true,
                           AllowDelete = false,
                           IsAudio = false,
                           IsDefault = false,
                           Ext = General.GetVideoMediaFileExtensions()
                       }
                   }
                }
            }
        };

        /// <summary>
        /// 加载列表
        /// </summary>
        public void PlaylistLoad()
        {
            // Clearing first lets the method rebuild the whole panel; with a null manager the
            // panel is simply left empty.
            Children.Clear();

            if (playlistManager == null)
            {
                return;
            }

            // From here on, the manager's add and remove events keep the user rows in sync with
            // it.
            playlistManager.OnAdd += playlistManager_OnAdd;
            playlistManager.OnRemove += playlistManager_OnRemove;

            foreach (var pair in PlaylistList)
            {
                // Root row: it has no ItemSource, so SelectedItemChange never highlights it. Its
                // vIndex comes from the category Index so LanguageChange can relabel it.
                var viewItemObj = new ViewItem()
                {
                    Height = PublicStaticParams.ListViewHeight,
                    playlistDefine = null,
                    cateDefine = pair.Value,
                    RootNameText = { Text = pair.Value.Display },
                    vIndex = pair.Value.Index,
                    IsDisplay = true,
                    ItemSource = null,
                    ItemType = ViewItem.EnumListType.Root
                };

                // Only root rows are wired to the collapse handler; HideText_Click then checks
                // AllowCollapse itself.
                viewItemObj.OnHideTextClick += HideText_Click;
                viewItemObj.MouseDown += ViewItem_MouseDown;

                if (pair.Value != null && pair.Value.AllowSelected)
                {
                    // Selectable headers start with the normal-state brush, while the others keep
                    // the ViewItem default.
                    viewItemObj.Background = (ImageBrush)FindResource("ViewItem_Nor_Color");
                }

                Children.Add(viewItemObj);

                foreach (var subPair in pair.Value.Playlist)
                {
                    // The row's ItemSource is whatever the manager returns for the name, which is
                    // null when the manager has no such playlist; such a row is never highlighted.
                    // playlistDefine is what HideText_Click uses to find this row.
                    var viewItem = new ViewItem()
                    {
                        Height = PublicStaticParams.ListViewHeight,
                        playlistDefine = subPair,
                        NameText = { Text = subPair.Display },
                        vIndex = subPair.Index,
                        ItemSource = playlistManager.Get(subPair.PlaylistName),
                        ItemType = ViewItem.EnumListType.Default
                    };

                    viewItem.MouseDown += ViewItem_MouseDown;

                    Children.Add(viewItem);
                }
            }


            // Walks the manager by position and keeps only UserPlaylist entries; built-in
            // playlists already have their rows above.
            for (int i = 0; i < playlistManager.Count; i++)
            {
                var temp = playlistManager.Get(i) as UserPlaylist;
                if (temp != null)
                {
                    // User rows have no playlistDefine or cateDefine, so collapsing never hides
                    // them and clicks always pass the AllowSelected check. Unlike built-in rows,
                    // they also get rename and delete handlers.
                    var viewItem = new ViewItem()
                    {
                        Height = PublicStaticParams.ListViewHeight,
                        NameText = { Text = temp.Name },
                        ItemSource = temp,
                        ItemType = ViewItem.EnumListType.UserType
                    };

                    viewItem.MouseDown += ViewItem_MouseDown;
                    viewItem.PlaylistRename += Playlist_Rename;
                    viewItem.PlayListDelete += PlayListDelete;

                    Children.Add(viewItem);
                }
            }


            //添加列表
            ViewItem newList = new ViewItem()
            {
                Height = PublicStaticParams.ListViewHeight,
                NewListText = { Text = NewListName },
                vIndex = -1,
                ItemSource = null,
                ItemType = ViewItem.EnumListType.AddList
            };

            // The add row is tagged vIndex -1 for LanguageChange, and it must stay the last child
            // because playlistManager_OnAdd inserts at Children.Count - 1.
            newList.MouseDown += NewList_MouseDown;
            newList.NewListText.TextBoxLostFocus += TextBox_LostFocus;

            Children.Add(newList);

        }

        /// <summary>
        /// Selects the first PLAYLISTS entry through the same path as a mouse click, so
        /// SelectedItemChanged fires only if the selection actually changes. It does nothing when
        /// the manager does not resolve that name or no row holds the playlist.
        /// </summary>
        public void SetDefaultPlaylist()
        {
            if (playlistManager == null)
            {
                return;
            }

            Playlist item = playlistManager.Get(PlaylistList["PLAYLISTS"].Playlist[0].PlaylistName);

            if (item != null)
            {
                foreach (ViewItem temp in Children)
                {
                    if (temp != null && temp.ItemSource == item)
                    {
                        ViewItem_MouseDown(temp, null);
                        break;
                    }
                }
            }
        }

        public void SetAirRecordPlaylist()
        {
            if (playlistManager == null)
            {
                return;
            }

            // Playlist[2] of PLAYLISTS is the AirRecord entry in the table.
            Playlist item = playlistManager.Get(PlaylistList["PLAYLISTS"].Playlist[2].PlaylistName);

            if (item != null)
            {
                foreach (ViewItem temp in Children)
                {
                    if (temp != null && temp.ItemSource == item)
                    {
                        ViewItem_MouseDown(temp, null);
                        break;
                    }
                }
            }
        }

        //设置YouTube列表为当前列表
        public void SetYouTubeSelectedItem()
        {
            // Selects the playlist the manager returns for the first IsYoutuBe category's Name
            // ("YouTube Music"). Unlike ViewItem_MouseDown, this raises SelectedItemChanged even
            // when the selection is unchanged, and it does not check playlistManager for null.
            foreach (var element in Children)
            {
                var temp = element as ViewItem;
                if (temp != null && temp.cateDefine != null && temp.cateDefine.IsYoutuBe)
                {
                    SelectedItem = playlistManager.Get(temp.cateDefine.Name);
                    if (SelectedItemChanged != null)
                    {
                        SelectedItemChanged(temp);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Queued on the dispatcher, so the UI work happens on the panel's thread. Failed adds are
        /// ignored. The new row goes just before the last child, which keeps the add row at the
        /// bottom.
        /// </summary>
        void playlistManager_OnAdd(object sender, Playlist playlist, bool success)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (success) //刷新列表
                {
                    var viewItem = new ViewItem()
                    {
                        Height = PublicStaticParams.ListViewHeight,
                        NameText = { Text = playlist.Name },
                        ItemSource = playlist,
                        ItemType = ViewItem.EnumListType.UserType
                    };

                    viewItem.MouseDown += ViewItem_MouseDown;
                    viewItem.PlaylistRename += Playlist_Rename;
                    viewItem.PlayListDelete += PlayListDelete;

                    Children.Insert(Children.Count - 1, viewItem);
                }
            }));
        }

        /// <summary>
        /// Removes the row whose UserPlaylist is the removed playlist. If that playlist was
        /// selected, the selection moves to the row just before it. Example: with 13 children and
        /// the removed row at 0-based position 11, index reaches 12 when the row is found, and
        /// after removal Children[12 - 2] is the row that was at position 10. If that row has no
        /// ItemSource (a header), the selection is left as it was.
        /// </summary>
        void playlistManager_OnRemove(object sender, Playlist playlist, bool success)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (success)
                {
                    int index = 0;

                    foreach (var element in Children)
                    {
                        index++;

                        var temp = element as ViewItem;
                        if (temp != null)
                        {
                            var item = temp.ItemSource as UserPlaylist;
                            if (item == playlist)
                            {
                                // The break right after Remove ends the loop over the collection
                                // that was just changed.
                                Children.Remove((UIElement)element);
                                break;
                            }
                        }
                    }

                    if (SelectedItem == playlist)
                    {
                        var playlistView = Children[index - 2] as ViewItem;
                        if (playlistView != null && playlistView.ItemSource != null)
                        {
                            ViewItem_MouseDown(playlistView, null);
                        }
                    }
                }
            }));
        }
        #endregion

        #region 语言切换
        /// <summary>
        /// Relabels rows by vIndex: -1 is the add row, 1–3 are category headers and 11–33 are
        /// built-in rows. User rows hit no case and keep their own names. The collapsible headers
        /// (1 and 2) also refresh their hide/show link according to IsDisplay.
        /// </summary>
        public void LanguageChange()
        {
            foreach (ViewItem element in this.Children)
            {
                if (element != null)
                {
                    switch (element.vIndex)
                    {
                        case -1:
                            // NewListName is refreshed as well, so TextBox_LostFocus keeps
                            // recognising the idle text in the new language.
                            NewListName = Application.Current.FindResource("New_List_Text") as string;
                            element.NewListText.Text = PublicStaticParams.FindSourceValue("New_List_Text");
                            break;

                        case 1:
                            element.RootNameText.Text = PublicStaticParams.FindSourceValue("Favorites_Text");
                            element.HideText.Text = element.IsDisplay == true ? PublicStaticParams.FindSourceValue("Hide_Text") : PublicStaticParams.FindSourceValue("Show_Text");
                            break;

                        case 2:
                            element.RootNameText.Text = PublicStaticParams.FindSourceValue("YouTube_Text");
                            element.HideText.Text = element.IsDisplay == true ? PublicStaticParams.FindSourceValue("Hide_Text") : PublicStaticParams.FindSourceValue("Show_Text");
                            break;

                        case 3:
                            element.RootNameText.Text = PublicStaticParams.FindSourceValue("Playlists_Text");
                            break;
                        case 11:
                            element.NameText.Text = PublicStaticParams.FindSourceValue("Movies_Text");
                            break;

                        case 12:
                            element.NameText.Text = PublicStaticParams.FindSourceValue("Music_Text");
                            break;

                        case 21:
                            element.NameText.Text = PublicStaticParams.FindSourceValue("Videos_Text");
                            break;

                        case 22:
                            element.NameText.Text = PublicStaticParams.FindSourceValue("Music_Text");
                            break;

                        case 31:
                            element.NameText.Text = PublicStaticParams.FindSourceValue("Movies_Text");
                            break;

                        case 32:
                            element.NameText.Text = PublicStaticParams.FindSourceValue("Music_Text");
                            break;

                        case 33:
                            element.NameText.Text = PublicStaticParams.FindSourceValue("AirRecord_Text");
                            break;

                    }
                }
            }
        }
        #endregion
    }
}
