/*
 * Models one audio channel layout as a list of equal-sized tracks and keeps a readable label for
 * it in Item. The constructor builds the tracks, numbering channels consecutively from 1, and
 * subscribes to each track's change events. SetItem rebuilds the label and raises a change
 * notification for Item. It runs when the view model is built, when a track's AudioFormat changes
 * and when the track list is replaced. The Selected and Hint flags are turned into WPF visibility
 * values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Media;
using System.ComponentModel;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
	public class LayoutItemViewModel : INotifyPropertyChanged
	{
		private string item;
		private List<AudioTrack> audioTracks;
		private int channels;
		private bool hint;
		private bool selected;
		private List<AudioFormat> validAudioFormats;

		public LayoutItemViewModel(int channels, int channelsPerTrack, List<AudioFormat>	validAudioFormats)
		{
			this.validAudioFormats = validAudioFormats;
			this.audioTracks = new List<AudioTrack>();
			this.hint = false;
			this.item = null;
			this.channels = channels;
			// Integer division sets the track count, so any leftover channels get no track. For
			// example, 6 channels at 2 per track give 3 tracks holding channels 1–2, 3–4 and 5–6,
			// while 5 channels at 2 per track give only 2 tracks.
			int countTracks = channels / channelsPerTrack;
			int channel = 1;
			for (int i = 0; i < countTracks; i++)
			{
				// Each track starts with the first valid format, so First() throws if the
				// validAudioFormats list is empty.
				AudioTrack audioTrack = new AudioTrack { ValidAudioFormats = this.validAudioFormats, AudioFormat = this.validAudioFormats.First(), Channels = new int[channelsPerTrack] };
				for (int j = 0; j < channelsPerTrack; j++)
				{
					audioTrack.Channels[j] = channel++;
				}
				
				this.audioTracks.Add(audioTrack);
				audioTrack.PropertyChanged += audioTrack_PropertyChanged;
			}

			this.SetItem();
			
		}

		~LayoutItemViewModel()
		{
			foreach (AudioTrack a in this.audioTracks)
			{
				a.PropertyChanged -= audioTrack_PropertyChanged;
			}
		}

		void audioTrack_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only format changes affect the label, so other track property changes are ignored.
			if (e.PropertyName == "AudioFormat")
			{
				this.SetItem();
			}
		}

		private void SetItem()
		{
			AudioFormatConverter afc = new AudioFormatConverter();
			if (this.audioTracks.Count > 0)
			{
				// The label wording depends on the first track's channel count. For example, 2
				// channels per track with a total of 2 channels gives "A single stereo track (".
				if (this.audioTracks[0].Channels.Length == 1)
				{
					this.item = "Mono tracks (";
				}
				else if (this.audioTracks[0].Channels.Length == 2)
				{
					// This compares the channel total passed to the constructor, not the Channels
					// property.
					if (channels == 2)
					{
						this.item = "A single stereo track (";
					}
					else
					{
						this.item = "Stereo tracks (";
					}
					
				}
				else
				{
					this.item = "A single " + audioTracks[0].Channels.Length.ToString() + " channel track (";
				}

				bool TracksAreMixed = false;

				// The format part reads "mixed" as soon as any track's format differs from the
				// first track's format. Otherwise it shows the first track's format.
				for (int i = 1; i < this.audioTracks.Count; i++)
				{
					if (this.audioTracks[i].AudioFormat != this.audioTracks[0].AudioFormat)
					{
						TracksAreMixed = true;
						break;
					}
				}

				if (TracksAreMixed)
				{
					this.item += "mixed";
				}
				else
				{
					this.item += afc.ConvertToString(this.audioTracks[0].AudioFormat);
				}
				this.item += ") ";
			}

			// This is raised even with no tracks, in which case Item keeps its previous value.
			this.OnPropertyChanged("Item");
		}

		public bool Selected
		{
			set
			{
				if (this.selected != value)
				{
					this.selected = value;
					this.OnPropertyChanged("ExpanderVisibility");
				}
			}
		}

		public Visibility ExpanderVisibility
		{
			get
			{
				if (this.selected)
				{
					return Visibility.Visible;
				}
				else
				{
					return Visibility.Collapsed;
				}
			}
		}

		public int Channels
		{
			get
			{
				// This sums the channels in the current tracks, so it can be smaller than the
				// constructor total when leftover channels got no track.
				return this.audioTracks.Sum(a => a.Channels.Count());
			}
		}

		public List<AudioTrack> AudioTracks
		{
			get
			{
				return this.audioTracks;
			}
			// Handlers are moved from the old tracks to the new ones so events from tracks that
			// were replaced no longer rebuild the label.
			set
			{
				foreach (AudioTrack a in this.audioTracks)
				{
					a.PropertyChanged -= audioTrack_PropertyChanged;
				}

				this.audioTracks = value;

				foreach (AudioTrack a in this.audioTracks)
				{
					a.PropertyChanged += audioTrack_PropertyChanged;
					a.ValidAudioFormats = this.validAudioFormats;
				}
				this.SetItem();
			}
		}

		public bool Hint
		{
			get
			{
				return this.hint;
			}
			set
			{
				this.hint = value;
			}
		}
		public Visibility HintVisibility
		{
			get
			{
				if (this.hint)
				{
					return Visibility.Visible;
				}
				else
				{
					// Hidden keeps the element's layout space, unlike the Collapsed value that
					// ExpanderVisibility uses.
					return Visibility.Hidden;
				}
			}
		}
		public string Item { get { return this.item; } set { this.item = value; } }
		public string Units { get { return ""; } }

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, args);
			}
		}

		public void OnPropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}
	}
}
