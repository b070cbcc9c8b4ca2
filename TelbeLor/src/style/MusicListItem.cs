/*
 * Shows one audio file as a compact row with title, artist, bitrate, type, duration and favorite
 * star, filled by Init whenever mediaFileInfo changes. Favorite clicks toggle the file's Favorite
 * value and pass the file to ItemFavoriteClick.
 */
using GifImageLib;
using NewPlaylist;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TelbeLor.style
{
	public partial class MusicListItem : UserControl
	{
		public delegate void ItemFavoriteClickEvent(MediaFileInfo mediaFile);

		public static readonly DependencyProperty MediaFileInfoProperty = DependencyProperty.Register("mediaFileInfo", typeof(MediaFileInfo), typeof(MusicListItem), new FrameworkPropertyMetadata(OnMediaFileInfoChange));

		public ItemFavoriteClickEvent ItemFavoriteClick;

		public MediaFileInfo mediaFileInfo
		{
			get
			{
				return (MediaFileInfo)GetValue(MediaFileInfoProperty);
			}
			set
			{
				SetValue(MediaFileInfoProperty, value);
			}
		}

		private static void OnMediaFileInfoChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender != null && sender is MusicListItem)
			{
				MusicListItem musicListItem = sender as MusicListItem;
				musicListItem.Init();
			}
		}

		public void Init()
		{
			if (mediaFileInfo == null)
			{
				return;
			}
			TitleText.Text = mediaFileInfo.Title;
			AritistText.Text = mediaFileInfo.Artist;
			if (mediaFileInfo.AudioStreams != null && mediaFileInfo.AudioStreams.Count > 0)
			{
				// The bitrate is divided by 1000, so 128000 shows as 128kbps. Without audio
				// streams, 320kbps is shown.
				BirateText.Text = $"{mediaFileInfo.AudioStreams[0].Bitrate / 1000}kbps";
			}
			else
			{
				BirateText.Text = $"{320}kbps";
			}
			string extension = Path.GetExtension(mediaFileInfo.Path);
			if (string.IsNullOrEmpty(extension))
			{
				TypeText.Text = "";
			}
			else
			{
				// Drops the leading dot and upper-cases the rest, so .mp3 becomes MP3. No
				// extension gives an empty type.
				TypeText.Text = extension.Substring(1).ToUpper();
			}
			// Shows minutes and seconds only and drops hours: 225000 ms is 03:45, and 3725000 ms
			// (62 minutes) shows 02:05.
			DourationText.Text = $"{mediaFileInfo.Duration / 1000 / 60 % 60:D2}:{mediaFileInfo.Duration / 1000 % 60:D2}";
			FavoriteImage.Style = ((mediaFileInfo.Favorite > 0) ? ((Style)FindResource("Favorite_On")) : ((Style)FindResource("Favorite_Nor")));
		}

		public MusicListItem()
		{
			InitializeComponent();
			FavoriteImage.MouseDown += FavoriteImage_MouseDown;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Fixes the row at 30 units tall and, inside a MusicListView, binds its width one-way
			// to the view's width.
			base.Height = 30.0;
			if (base.Parent != null)
			{
				MusicListView musicListView = base.Parent as MusicListView;
				if (musicListView != null)
				{
					SetBinding(WidthProperty, new Binding("Width")
					{
						Source = musicListView,
						Mode = BindingMode.OneWay
					});
				}
			}
		}

		private void FavoriteImage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Any positive Favorite becomes 0 and 0 becomes 1, then the file goes to
			// ItemFavoriteClick.
			mediaFileInfo.Favorite = ((mediaFileInfo.Favorite > 0) ? 0 : 1);
			FavoriteImage.Style = ((mediaFileInfo.Favorite > 0) ? ((Style)FindResource("Favorite_On")) : ((Style)FindResource("Favorite_Nor")));
			if (ItemFavoriteClick != null)
			{
				ItemFavoriteClick(mediaFileInfo);
			}
		}
	}
}
