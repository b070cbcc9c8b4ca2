/*
 * A row in the playlist side list that takes one of four looks chosen by ItemType: a root row, a
 * playlist with its icon from playlistDefine (Default), a user playlist with an editable name
 * (UserType), or the add-list row. On load it picks the grid, fills the name, icon and count from
 * ItemSource and its defines, and subscribes to the playlist's count changes. Hovering shows
 * either the collapse text or the delete button. User actions leave the row through the public
 * delegates OnHideTextClick, PlaylistRename and PlayListDelete, each skipped when unset.
 */
using NewPlaylist;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelbeLor.style
{
    /// <summary>
    /// VIewItem.xaml 的交互逻辑
    /// </summary>
    public partial class ViewItem : UserControl
    {
        private int _Index;
        /// <summary>
        /// vIndex and IsDisplay only store values for callers; nothing here reads them.
        /// </summary>
        public int vIndex
        {
            get { return _Index; }
            set { _Index = value; }
        }
        private bool _isDisplay;
        public bool IsDisplay
        {
            get { return _isDisplay; }
            set { _isDisplay = value; }
        }
        public enum EnumListType
        {
            Root,
            Default,
            UserType,
            AddList
        }
        /// <summary>
        /// Needed for Default and UserType rows; a Default row also needs playlistDefine for its
        /// icon.
        /// </summary>
        public Playlist ItemSource;

        public EnumListType ItemType = EnumListType.Default;
        public PlaylistDefine playlistDefine;
        public CategoryDefine cateDefine;
        public delegate void HideTextClickEvent(object sender);
        public HideTextClickEvent OnHideTextClick;

        public delegate void PlaylistRenameEvent(object sender,string oldValue,string newValue);
        public PlaylistRenameEvent PlaylistRename;
        public delegate void PlayListDeleteEvent(object sender);
        public PlayListDeleteEvent PlayListDelete;

        public ViewItem()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // An item without ItemSource is left as laid out in XAML, with all grids collapsed and
            // no handlers attached. Root and AddList rows never need ItemSource: they show their
            // own grid.
            if (this.ItemSource == null && ItemType != EnumListType.AddList && ItemType != EnumListType.Root)
            {
                return;
            }
            switch (ItemType)
            {
                case EnumListType.Root:
                    RootGrid.Visibility = Visibility.Visible;
                    ListGrid.Visibility = Visibility.Collapsed;
                    AddGrid.Visibility = Visibility.Collapsed;
                    break;
                case EnumListType.Default:
                    RootGrid.Visibility = Visibility.Collapsed;
                    ListGrid.Visibility = Visibility.Visible;
                    AddGrid.Visibility = Visibility.Collapsed;
                    // A count of 0 shows an empty field rather than "0", and the same rule applies
                    // to later count changes.
                    CountText.Text = ItemSource.Count > 0 ? ItemSource.Count.ToString() : string.Empty;
                    TypeImage.Source = new BitmapImage(new Uri(this.playlistDefine.IcoPath, UriKind.RelativeOrAbsolute));
                    break;
                case EnumListType.UserType:
                    RootGrid.Visibility = Visibility.Collapsed;
                    ListGrid.Visibility = Visibility.Visible;
                    AddGrid.Visibility = Visibility.Collapsed;
                    NameText.Text = ItemSource.Name;
                    TypeImage.Source = new BitmapImage(new Uri("../res/others_light.png", UriKind.RelativeOrAbsolute));
                    NameText.IsEditable = true;
                    CountText.Text = ItemSource.Count > 0 ? ItemSource.Count.ToString() : string.Empty;
                    NameText.Foreground = (SolidColorBrush)base.FindResource("UserTypeViewItem_Color");
                    break;
                case EnumListType.AddList:
                    RootGrid.Visibility = Visibility.Collapsed;
                    ListGrid.Visibility = Visibility.Collapsed;
                    AddGrid.Visibility = Visibility.Visible;
                    break;
            }
            // Attached for every type, but renames are only raised when ItemSource is set.
            NameText.TextBoxLostFocus += new EneditTextBlockUserControl.TextBoxLostFocusEvent(TextBox_LostFocus);
            if (this.ItemSource != null)
                this.ItemSource.OnCountChange += new NewPlaylist.Playlist.OnCountChangeEventHandle(userPlaylist_OnCountChange);
        }

        void userPlaylist_OnCountChange(object sender, int count)
        {
            // Queued onto the dispatcher so the count text is set on the UI thread, whichever
            // thread raises OnCountChange.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (count > 0)
                        this.CountText.Text = count.ToString();
                    else
                        this.CountText.Text = String.Empty;
                }));
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // A Root row shows the collapse text only if its category allows collapsing. Any other
            // row shows delete when playlistDefine allows it, or always when there is no
            // playlistDefine.
            if (this.ItemType == EnumListType.Root && cateDefine != null)
            {
                this.HideText.Visibility = cateDefine.AllowCollapse ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                if (this.playlistDefine != null)
                    this.DeleteButton.Visibility = playlistDefine.AllowDelete ? Visibility.Visible : Visibility.Collapsed;
                else
                    this.DeleteButton.Visibility = Visibility.Visible;
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.HideText.Visibility = Visibility.Collapsed;
            this.DeleteButton.Visibility = Visibility.Collapsed;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.ItemSource != null)
            {
                // string.Equals is case-sensitive, so changing only the letter case counts as a
                // rename. The row does not change ItemSource.Name itself; the subscriber gets the
                // old and new names to apply.
                if (!this.ItemSource.Name.Equals(this.NameText.Text) && PlaylistRename != null)
                    PlaylistRename(this, this.ItemSource.Name, this.NameText.Text);
            }
        }

        private void HideText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OnHideTextClick != null)
                OnHideTextClick(this);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Only switches the new-list text into edit mode; nothing here reads what is typed.
            NewListText.IsInEditMode = true;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (PlayListDelete != null)
                PlayListDelete(this.ItemSource);
        }
    }
}
