/*
 * Fills a media-information tool window when it loads, reading the current media from the
 * VlcPlayer singleton. It shows the file name and full input path, then walks the track list three
 * times: once for video tracks, once for audio tracks and once for subtitle tracks. Each pass adds
 * one styled TextBlock per track, labelled with localized strings from
 * PublicStaticParams.FindSourceValue. A final summary line reports how many tracks of each kind
 * were found. Nothing is filled in when there is no player or no loaded media.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using Declarations;


namespace TelbeLor
{
    public partial class MediaInfoWindow : ToolWindow
    {
        /// <summary>
        /// Vertical step, in device-independent units, between consecutive track rows; each new
        /// row's top margin grows by this amount.
        /// </summary>
        double TextBlockHeight = 15;
        public MediaInfoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Loaded, so the window's resources and InfoPanel already exist when FindResource
        /// and Children.Add are called below.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            VlcPlayer vp = VlcPlayer.GetInstance();
            // With no player or no media loaded, every field keeps the content it has in XAML.
            if (vp != null && vp.m_media != null)
            {
                MediaTrack[] tracks = null;
                // Any exception here is swallowed. Rows and text set before the throw stay on
                // screen, and later ones are skipped.
                try
                {
                    NameText.Text = System.IO.Path.GetFileName(vp.m_media.Input);
                    WhereText.Text = vp.m_media.Input;
                    tracks = vp.m_media.TracksInfoEx;

                    // Per-kind counters give each row its 1-based number and also feed the summary
                    // line at the end.
                    int videotrack = 0;
                    int audiotrack = 0;
                    int subtitletrack = 0;

                    // Rows are placed by their top margin, not by panel layout; Top is the running
                    // offset for the next row.
                    double Top = 0;

                    if (tracks != null)
                    {
                        foreach (var track in tracks)
                        {
                            if (track.TrackType == TrackType.Video)
                            {
                                VideoTrack video_track = track as VideoTrack;

                                TextBlock current = new TextBlock();
                                current.Style = (Style)FindResource("WordEllipsis_TextBlock_Style_Color2_12");
                                string text = string.Format("{0} {1}:", PublicStaticParams.FindSourceValue("Video_Text"), videotrack + 1);
                                // A video track with a blank codec gets a bare N/A without the
                                // codec label. With English labels a full row might read "Video 1:
                                // Codec : h264  Resolution : 1920x1080".
                                text += string.IsNullOrWhiteSpace(track.Codec) ? "  N/A" : string.Format("  {0} : {1}", PublicStaticParams.FindSourceValue("Codec_Text"), track.Codec);
                                text += string.Format("  {0} : {1}x{2}", PublicStaticParams.FindSourceValue("Resolution_A_Text"), video_track.Width, video_track.Height);
                                current.Text = text;
                                current.Margin = new Thickness(0, Top, 0, 0);
                                InfoPanel.Children.Add(current);

                                Top += TextBlockHeight;
                                videotrack++;
                            }
                        }

                        // The 20-unit gap is added whenever the panel already holds rows, not only
                        // when this section added some. With two video tracks and no audio, Top
                        // goes 0, 15, 30, then 50 here and 70 at the next gap, so subtitle rows
                        // start at 70.
                        if (InfoPanel.Children.Count > 0)
                        {
                            Top += 20;
                        }

                        foreach (var track in tracks)
                        {
                            if (track.TrackType == TrackType.Audio)
                            {
                                AudioTrack audio_track = track as AudioTrack;

                                TextBlock current = new TextBlock();
                                current.Style = (Style)FindResource("WordEllipsis_TextBlock_Style_Color2_12");
                                string text = string.Format("{0} {1}:", PublicStaticParams.FindSourceValue("Audio_Text"), audiotrack + 1);
                                text += string.IsNullOrWhiteSpace(track.Codec) ? string.Format("  {0} : N/A", PublicStaticParams.FindSourceValue("Codec_Text")) : string.Format("  {0} : {1}", PublicStaticParams.FindSourceValue("Codec_Text"), track.Codec);
                                text += string.Format("  {0} : {1}", PublicStaticParams.FindSourceValue("Rate_Text"), audio_track.Rate);
                                text += string.Format("  {0} : {1}", PublicStaticParams.FindSourceValue("Channel_Text"), audio_track.Channels);
                                current.Text = text;
                                current.Margin = new Thickness(0, Top, 0, 0);
                                InfoPanel.Children.Add(current);

                                Top += TextBlockHeight;
                                audiotrack++;
                            }
                        }

                        if (InfoPanel.Children.Count > 0)
                        {
                            Top += 20;
                        }

                        foreach (var track in tracks)
                        {
                            if (track.TrackType == TrackType.Text)
                            {
                                SubtitlesTrack subtitles_track = track as SubtitlesTrack;

                                TextBlock current = new TextBlock();
                                current.Style = (Style)FindResource("WordEllipsis_TextBlock_Style_Color2_12");
                                string text = string.Format("{0} {1}:", PublicStaticParams.FindSourceValue("Subtitle_Text"), subtitletrack + 1);
                                // Language and description pass through General.CheckStringCode
                                // before trimming. Blank values show N/A and keep their label.
                                text += string.IsNullOrWhiteSpace(subtitles_track.Language) ? string.Format("  {0} : N/A", PublicStaticParams.FindSourceValue("Language_Text")) : string.Format("  {0} : {1}", PublicStaticParams.FindSourceValue("Language_Text"), General.CheckStringCode(subtitles_track.Language).Trim());
                                text += string.IsNullOrWhiteSpace(subtitles_track.Description) ? string.Format("  {0} : N/A", PublicStaticParams.FindSourceValue("Description_Text")) : string.Format("  {0} : {1}", PublicStaticParams.FindSourceValue("Description_Text"), General.CheckStringCode(subtitles_track.Description).Trim());
                                current.Text = text;
                                current.Margin = new Thickness(0, Top, 0, 0);
                                InfoPanel.Children.Add(current);

                                Top += TextBlockHeight;
                                subtitletrack++;
                            }
                        }
                    }

                    // Counts are totals per kind, so a file with no tracks, or a null track list,
                    // reads zero for all three.
                    TrackInfoText.Text = string.Format("{0} {1},  {2} {3},  {4}  {5}",
                        PublicStaticParams.FindSourceValue("Video_Text"), videotrack,
                        PublicStaticParams.FindSourceValue("Audio_Text"), audiotrack,
                        PublicStaticParams.FindSourceValue("Subtitle_Text"), subtitletrack);
                }
                catch
                {

                }
            }
        }
    }
}
