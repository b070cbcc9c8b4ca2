/*
 * Shows one media file as a playlist row: thumbnail, type icon, title, folder, info line, favorite
 * star, playing marker, and AirPlay and convert controls. Setting mediaFileInfo runs InitInfo,
 * which fills the visuals and ends with RefreshConvertButtonStatus. That method looks in
 * PublicStaticParams' shared list of running conversions, so a freshly bound row can attach to a
 * conversion already in progress. Audio conversion runs ConvertMusic on its own thread, and
 * progress and the finish event are marshalled back to the UI thread through the Dispatcher.
 */
using GifImageLib;
using NewPlaylist;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelbeLor.style
{
	public partial class ListStyleList : UserControl
	{
		public delegate void ItemFavoriteClickEvent(MediaFileInfo mediaFile);

		public delegate void ConvertToMusicFinishEvent(MediaFileInfo media, string outputPath, string source);

		/// <summary>
		/// Any change to this property, including to null, calls OnMediaFileInfoChange. Assigning
		/// the same instance again raises no change, so call InitInfo directly to redraw after
		/// editing the object.
		/// </summary>
		public static readonly DependencyProperty MediaFileInfoProperty = DependencyProperty.Register("mediaFileInfo", typeof(MediaFileInfo), typeof(ListStyleList), new FrameworkPropertyMetadata(OnMediaFileInfoChange));

		/// <summary>
		/// Bindings must use the registered name mediaFilePlaying, while code uses the Playing
		/// wrapper.
		/// </summary>
		public static readonly DependencyProperty PlayingProperty = DependencyProperty.Register("mediaFilePlaying", typeof(bool), typeof(ListStyleList), new FrameworkPropertyMetadata(OnPlayingStateChange));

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

		public bool Playing
		{
			get
			{
				return (bool)GetValue(PlayingProperty);
			}
			set
			{
				SetValue(PlayingProperty, value);
			}
		}

		/// <summary>
		/// Set to true on the conversion thread or by RefreshConvertButtonStatus. While it is true,
		/// MouseLeave leaves ConvertGrid visible so the progress bar stays on screen.
		/// </summary>
		public bool ConvertThreadRunning;

		public bool IsMouseIn;

		public ItemFavoriteClickEvent ItemFavoriteClick;

		public ConvertToMusicFinishEvent ConvertToMusicFinish;

		public ListStyleList()
		{
			InitializeComponent();
			base.Loaded += UserControl_Loaded;
			FavoriteImage.MouseDown += FavoritePath_MouseDown;
			VideoConverterButton.Click += VideoConverterButton_Click;
			WhereBrowseImage.MouseDown += WhereBrowseImage_MouseDown;
			ConvertMenu.MouseEnter += UserControl_MouseEnter;
			ConvertMenu.MouseLeave += UserControl_MouseLeave;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (base.Parent != null)
			{
				PlayerWrapPanel playerWrapPanel = base.Parent as PlayerWrapPanel;
				if (playerWrapPanel != null)
				{
					// The row is sized only inside a PlayerWrapPanel: its height comes from the
					// shared setting and its width is bound one-way to the panel's.
					base.Height = PublicStaticParams.ListStyleListHeight;
					SetBinding(WidthProperty, new Binding("Width")
					{
						Source = playerWrapPanel,
						Mode = BindingMode.OneWay
					});
				}
			}
			ConverButton.ContextMenu = null;
		}

		private static void OnMediaFileInfoChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender != null && sender is ListStyleList)
			{
				ListStyleList listStyleList = sender as ListStyleList;
				listStyleList.InitInfo(e.NewValue as MediaFileInfo);
			}
		}

		public void InitInfo(MediaFileInfo mediaFile)
		{
			if (mediaFile == null)
			{
				return;
			}
			// The screenshot is converted while holding the file's ObjectLock, so this does not
			// overlap other code taking that lock. Without a screenshot, a bundled placeholder is
			// chosen by media type.
			if (mediaFile.Screenshot != null)
			{
				lock (mediaFile.ObjectLock)
				{
					ShotImage.Source = PublicStaticParams.GetImageSource(mediaFile.Screenshot);
				}
			}
			else
			{
				ShotImage.Source = ((mediaFile.Type == MediaFileType.Video) ? new BitmapImage(new Uri("../res/videoshot.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("../res/musicshot.png", UriKind.RelativeOrAbsolute)));
			}
			IconImage.Source = ((mediaFile.Type == MediaFileType.Video) ? new BitmapImage(new Uri("../res/movies-light.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("../res/music-light.png", UriKind.RelativeOrAbsolute)));
			// When reached from OnMediaFileInfoChange, the property already holds the new value,
			// so mediaFileInfo and mediaFile are the same object here.
			FavoriteImage.Style = ((mediaFileInfo.Favorite > 0) ? ((Style)FindResource("Favorite_On")) : ((Style)FindResource("Favorite_Nor")));
			TitleLabel.Text = Path.GetFileNameWithoutExtension(mediaFile.Path);
			WhereLabel.Text = Path.GetDirectoryName(mediaFile.Path);
			ConverButton.Visibility = ((mediaFileInfo.Type != MediaFileType.Video) ? Visibility.Collapsed : Visibility.Visible);
			// AirGrid shows only for a sender player, but a path accepted by CheckAirSenderFile
			// hides both AirPlay grids regardless.
			AirGrid.Visibility = ((!PublicStaticParams.IsSenderPlayer) ? Visibility.Collapsed : Visibility.Visible);
			if (PublicStaticParams.CheckAirSenderFile(mediaFileInfo.Path))
			{
				AirplaySupportGrid.Visibility = Visibility.Collapsed;
				AirGrid.Visibility = Visibility.Collapsed;
			}
			TypeButton.Content = Path.GetExtension(mediaFileInfo.Path);
			infoGrid.RowDefinitions[2].Height = ((AirplaySupportGrid.Visibility == Visibility.Collapsed) ? new GridLength(10.0) : GridLength.Auto);
			if (mediaFile.Type == MediaFileType.Video)
			{
				string dimension = "N/A";
				string codec = "N/A";
				if (mediaFile.VideoStreams != null && mediaFile.VideoStreams.Count > 0)
				{
					if (mediaFile.VideoStreams[0].Width > 0 && mediaFile.VideoStreams[0].Height > 0)
					{
						dimension = $"{mediaFile.VideoStreams[0].Width}×{mediaFileInfo.VideoStreams[0].Height}";
					}
					codec = mediaFileInfo.VideoStreams[0].Codec.ToUpper();
				}
				// Only the first 8 characters of the TimeSpan text are kept. For example, 3723500
				// ms gives 01:02:03.5000000, shown as 01:02:03, so the label reads H264,
				// 1920×1080, 01:02:03, or H264, 01:02:03 when the size is unknown.
				InfoLabel.Text = ((dimension.Equals("N/A")) ? $"{codec}, {TimeSpan.FromMilliseconds(mediaFile.Duration).ToString().Substring(0, 8)}" : $"{codec}, {dimension}, {TimeSpan.FromMilliseconds(mediaFile.Duration).ToString().Substring(0, 8)}");
			}
			else if (mediaFile.AudioStreams != null && mediaFile.AudioStreams.Count > 0)
			{
				InfoLabel.Text = $"{mediaFile.AudioStreams[0].Codec.ToUpper()}, {TimeSpan.FromMilliseconds(mediaFile.Duration).ToString().Substring(0, 8)}";
			}
			RefreshConvertButtonStatus();
		}

		public void RefreshConvertButtonStatus()
		{
			// A match means a conversion of this file is still registered as running, so the
			// progress bar replaces the convert button.
			ConvertMusic convertMusic = PublicStaticParams.CheckMediaFileInfoInConvertMusicList(mediaFileInfo);
			if (convertMusic != null)
			{
				// Removing before adding keeps a single subscription of this handler however often
				// the refresh runs.
				convertMusic.ConvertPosition -= ConvertPositionChange;
				convertMusic.ConvertPosition += ConvertPositionChange;
				ConverProgressBar.Visibility = Visibility.Visible;
				ConverButton.Visibility = Visibility.Collapsed;
				ConvertGrid.Visibility = Visibility.Visible;
				ConvertThreadRunning = true;
			}
			else
			{
				ConverProgressBar.Visibility = Visibility.Collapsed;
				ConverButton.Visibility = ((mediaFileInfo.Type != MediaFileType.Video) ? Visibility.Collapsed : Visibility.Visible);
				ConvertGrid.Visibility = Visibility.Collapsed;
			}
		}

		private static void OnPlayingStateChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender != null && sender is ListStyleList)
			{
				ListStyleList listStyleList = sender as ListStyleList;
				listStyleList.SetPlayingState((bool)e.NewValue);
			}
		}

		public void SetPlayingState(bool value)
		{
			PlayingImg.Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
		}

		private void FavoritePath_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Any positive value, e.g. 2, becomes 0, and 0 becomes 1. The owner then receives the
			// file through ItemFavoriteClick.
			mediaFileInfo.Favorite = ((mediaFileInfo.Favorite > 0) ? 0 : 1);
			FavoriteImage.Style = ((mediaFileInfo.Favorite > 0) ? ((Style)FindResource("Favorite_On")) : ((Style)FindResource("Favorite_Nor")));
			if (ItemFavoriteClick != null)
			{
				ItemFavoriteClick(mediaFileInfo);
			}
		}

		private void VideoConverterButton_Click(object sender, RoutedEventArgs e)
		{
			// With the converter installed, the file goes to it with the AirPlay profile.
			// Otherwise a page opens whose URL is the Player_Url3 resource value plus a tracking
			// suffix.
			if (PublicStaticParams.ConverterHasInstalled)
			{
				PublicStaticParams.GaltelorHDConverterStart(mediaFileInfo.Path, PublicStaticParams.AirplayProfileId);
			}
			else
			{
				PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Airplay_Not_Support_AF);
			}
		}

		private void ConverButton_Click(object sender, RoutedEventArgs e)
		{
			ConvertMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
			ConvertMenu.IsOpen = true;
		}

		private void Convert_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
			if (menuItem != null)
			{
				// Menu items are told apart by TabIndex: 0 converts to mp3, 1 to aac, and 2 starts
				// HD conversion or opens a page. Other values do nothing.
				switch (menuItem.TabIndex)
				{
				case 0:
					ConvertVideoToMusic("mp3");
					break;
				case 1:
					ConvertVideoToMusic("aac");
					break;
				case 2:
					// Checked in order: installed converter, then a non-blank Url, then whether
					// the AirPlay support row is visible. Each branch picks a different page
					// suffix.
					if (PublicStaticParams.ConverterHasInstalled)
					{
						PublicStaticParams.GaltelorHDConverterStart(mediaFileInfo.Path, PublicStaticParams.HdProfileId);
					}
					else if (mediaFileInfo != null && !string.IsNullOrWhiteSpace(mediaFileInfo.Url))
					{
						PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Youtube);
					}
					else if (AirplaySupportGrid.Visibility == Visibility.Visible)
					{
						PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Airplay_Not_Support);
					}
					else
					{
						PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Airplay_Supported);
					}
					break;
				}
			}
		}

		private void UserControl_MouseEnter(object sender, MouseEventArgs e)
		{
			// Only a transparent background becomes the hover color, and MouseLeave reverts only
			// that color, so other backgrounds are left alone.
			if (BackGrid.Background == Brushes.Transparent)
			{
				BackGrid.Background = ((SolidColorBrush)FindResource("PlaylistItem_On_Color"));
			}
			ConvertGrid.Visibility = Visibility.Visible;
			IsMouseIn = true;
		}

		private void UserControl_MouseLeave(object sender, MouseEventArgs e)
		{
			if (!ConvertThreadRunning)
			{
				ConvertGrid.Visibility = Visibility.Collapsed;
			}
			if (BackGrid.Background == ((SolidColorBrush)FindResource("PlaylistItem_On_Color")))
			{
				BackGrid.Background = Brushes.Transparent;
			}
			IsMouseIn = false;
		}

		private void WhereBrowseImage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Explorer opens with the file selected only if the file exists. Exceptions from
				// starting the process are swallowed.
				if (mediaFileInfo != null && File.Exists(mediaFileInfo.Path))
				{
					Process.Start("explorer", $"/select,\"{mediaFileInfo.Path}\"");
				}
			}
			catch
			{
			}
		}

		private void ConvertVideoToMusic(string type)
		{
			if (mediaFileInfo != null)
			{
				// The output goes into ConvertAudioPath under the input's name, e.g. clip.mkv with
				// mp3 becomes clip.mp3. Path and Source are read here on the UI thread because the
				// dependency property cannot be read from the worker thread.
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(mediaFileInfo.Path);
				string audioOutput = SettingConfigXml.GetInstance().ConvertAudioPath + "\\" + fileNameWithoutExtension + "." + type;
				string audioInput = mediaFileInfo.Path;
				string source = mediaFileInfo.Source;
				Thread thread = new Thread((ThreadStart)delegate
				{
					ConvertThread(audioInput, audioOutput, source, type);
				});
				thread.Start();
			}
		}

		private void ConvertThread(string audioInput, string audioOutput, string source, string type)
		{
			// Runs on the worker thread. The conversion is in the shared list from before Start
			// until Start returns, which is the window in which RefreshConvertButtonStatus can
			// find it.
			ConvertMusic convertMusic = new ConvertMusic();
			convertMusic.ConvertPosition += ConvertPositionChange;
			convertMusic.UserData = this;
			PublicStaticParams.AddToConvertMusicList(convertMusic);
			ConvertThreadRunning = true;
			convertMusic.Start(audioInput, audioOutput, type);
			PublicStaticParams.RemoveFromConvertMusicList(convertMusic);
			// Raised through the Dispatcher so handlers run on the UI thread and can read
			// mediaFileInfo.
			Dispatcher.BeginInvoke(new Action(delegate
			{
				if (ConvertToMusicFinish != null)
				{
					ConvertToMusicFinish(mediaFileInfo, audioOutput, source);
				}
			}));
		}

		private void ConvertPositionChange(object userdata, ulong position)
		{
			// Called from the conversion thread, so BeginInvoke updates the bar on the UI thread
			// without blocking the converter. The raw position becomes the bar's Value.
			Dispatcher.BeginInvoke(new Action(delegate
			{
				ConverProgressBar.Visibility = Visibility.Visible;
				ConverButton.Visibility = Visibility.Collapsed;
				ConverProgressBar.Value = position;
			}));
		}
	}
}
