/*
 * Keeps the lists of profile spaces and job profiles fetched through the Agility SDK client, and
 * the selection in each list, in step with the saved Publish settings. Selecting a space saves its
 * name and reloads the profiles from the stored host and port, and loading profiles in turn moves
 * and saves the profile selection. Both selection getters restore themselves on first read from
 * the saved names, fetching their list first when it is empty. A completed refresh remembers its
 * host and port, and the two refresh commands are enabled only while such a pair is remembered;
 * Clear forgets it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WPFExtensions.Collections.ObjectModel;
using Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk;
using Obratia.Soa.Application.Pipeline.Plugins.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;

#pragma warning disable CS1591

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    public class ProfilesViewModel : AddInViewModelBase
    {
        /// <summary>
        /// Passes the settings and the shared WcfAgilitySdkClient instance to the base class.
        /// </summary>
        public ProfilesViewModel(Publish settings)
            : base(settings, WcfAgilitySdkClient.Instance)
        {
        }

        #region Properties

        public IEnumerable<Profile> Profiles { get { return profiles; } }

        private readonly DispatchedObservableCollection<Profile> profiles = new DispatchedObservableCollection<Profile>();

        private Profile selectedProfile;

        public Profile SelectedProfile
        {
            get
            {
                // With no saved name the selection stays null; otherwise the list is loaded if it
                // is empty, and the first profile whose name matches exactly is taken, or null if
                // none does.
                if (selectedProfile == null)
                {
                    var profileNameParameter = Settings.GetParameter(ParameterIDs.SelectedProfileName);
                    var profileName = profileNameParameter.Value != null ? profileNameParameter.Value as string : string.Empty;

                    if (string.IsNullOrEmpty(profileName)) return selectedProfile;

                    if (profiles.Count == 0)
                    {
                        var finalhost = Settings.GetParameter(ParameterIDs.Host);
                        var finalport = Settings.GetParameter(ParameterIDs.Port);

                        // The saved Port value is unboxed as a uint. RefreshProfiles needs a
                        // selected space, and without one it returns early and the list stays
                        // empty.
                        RefreshProfiles(finalhost.ValueString, (uint)finalport.Value);
                    }

                    selectedProfile = Profiles.FirstOrDefault(profile => profile.Name == profileName);
                }
                return selectedProfile;
            }

            set
            {
                // Assigning the same instance does nothing: no settings write and no
                // notifications. A null selection saves an empty name.
                if (selectedProfile == value) return;

                selectedProfile = value;
                Settings.SetParameter(ParameterIDs.SelectedProfileName, selectedProfile != null ? selectedProfile.Name : string.Empty);
                OnPropertyChanged("SelectedProfile");
                OnPropertyChanged("ShowWarningMessage");
                OnPropertyChanged("WarningMessage");
            }
        }

        public IEnumerable<ProfileSpace> ProfileSpaces { get { return profileSpaces; } }

        private readonly DispatchedObservableCollection<ProfileSpace> profileSpaces = new DispatchedObservableCollection<ProfileSpace>();

        private ProfileSpace selectedProfileSpace;

        public ProfileSpace SelectedProfileSpace
        {
            get
            {
                // This restores the space the same way as SelectedProfile: an empty saved name
                // leaves null, and otherwise the list is loaded if it is empty and the first exact
                // name match is taken.
                if (selectedProfileSpace == null)
                {
                    var profileSpaceParameter = Settings.GetParameter(ParameterIDs.SelectedProfileSpace);
                    var profileSpace = profileSpaceParameter.Value != null ? profileSpaceParameter.Value as string : string.Empty;

                    if (string.IsNullOrEmpty(profileSpace)) return selectedProfileSpace;

                    if (profileSpaces.Count == 0)
                    {
                        var finalhost = Settings.GetParameter(ParameterIDs.Host);
                        var finalport = Settings.GetParameter(ParameterIDs.Port);

                        RefreshProfileSpaces(finalhost.ValueString, (uint)finalport.Value);
                    }

                    selectedProfileSpace = ProfileSpaces.FirstOrDefault(space => space.Name == profileSpace);
                    OnPropertyChanged("SelectedProfileName");
                }
                return selectedProfileSpace;
            }

            set
            {
                if (selectedProfileSpace == value) return;

                // The field is set before RefreshProfiles runs because RefreshProfiles reads
                // SelectedProfileSpace to pick the space. Setting null makes it return without
                // touching the profile list.
                selectedProfileSpace = value;
                Settings.SetParameter(ParameterIDs.SelectedProfileSpace, selectedProfileSpace != null ? selectedProfileSpace.Name : string.Empty);
                var finalhost = Settings.GetParameter(ParameterIDs.Host);
                var finalport = Settings.GetParameter(ParameterIDs.Port);
                RefreshProfiles(finalhost.ValueString, (uint)finalport.Value);
                OnPropertyChanged("SelectedProfileSpace");
                OnPropertyChanged("SelectedProfileName");
            }
        }
        #endregion

        #region Commands

        public ICommand RefreshProfilesCommand
        {
            get
            {
                // Each command is created on first read and then reused. Both commands share the
                // OnCanRefreshProfiles test.
                return refreshProfilesCommand ?? (refreshProfilesCommand = 
                    new RelayCommand(
                        param => OnRefreshProfilesCommand(),
                        param => OnCanRefreshProfiles()));
            }
        }

        public ICommand RefreshProfileSpacesCommand
        {
            get
            {
                return refreshProfileSpacesCommand ?? (refreshProfileSpacesCommand =
                    new RelayCommand(
                        param => OnRefreshProfileSpacesCommand(),
                        param => OnCanRefreshProfiles()));
            }
        }

        #endregion

        #region Refresh Profile and Profile Space lists

        public void RefreshProfiles(string host, uint port)
        {
            // With no space selected, nothing is fetched and the cached host and port keep their
            // old values.
            if (SelectedProfileSpace == null)
            {
                return;
            }

            Sdk.Initialize(host, port);

            var summaries = Sdk.GetProfileSummaryListBySpace("job", SelectedProfileSpace.Name);
            
            // The list is cleared only after the SDK call returns, so if the call throws, the old
            // profiles stay.
            profiles.Clear();

            var profilesList = new List<Profile>();

            if (summaries != null)
            {
                foreach (var summary in summaries)
                {

                    var profile = new Profile(summary);

                    profilesList.Add(profile);
                }
            }

            profiles.AddRange(profilesList);

            // The selection is moved to the loaded entry of the same name, or to the first profile
            // when none matches, which persists its name through the setter.
            if (profiles.Count > 0)
            {
                // At this point the getter may restore the saved name, because the list is no
                // longer empty. For example, a saved "A" with loaded "B","A" selects "A", and with
                // only "B","C" it selects "B".
                var current = SelectedProfile;
                SelectedProfile = profiles.FirstOrDefault(p => current != null && p.Name == current.Name) ?? profiles[0];
            }
            else if (selectedProfile != null)
                SelectedProfile = null;

            // This is reached only if the fetch did not throw, and it enables both refresh
            // commands.
            CacheHostAndPort(host, (int)port);
        }

        public void RefreshProfileSpaces(string host, uint port)
        {
            Sdk.Initialize(host, port);

            var spaces = Sdk.GetProfileSpaceList();
            
            profileSpaces.Clear();

            var profileSpacesList = new List<ProfileSpace>();

            if (spaces != null)
            {
                foreach (var space in spaces)
                {
                    var profilespace = new ProfileSpace(space);
                    profileSpacesList.Add(profilespace);                    
                }
            }

            profileSpaces.AddRange(profileSpacesList);

            // This only fills an empty selection. The getter may first restore the saved space
            // name; otherwise the first space is chosen, and its setter then loads that space's
            // profiles.
            if (profileSpaces.Count > 0 && SelectedProfileSpace == null)
                SelectedProfileSpace = profileSpaces[0];

            CacheHostAndPort(host, (int)port);
        }

        #endregion
        
        public void Clear()
        {
            profiles.Clear();
            // Going through the setter also empties the saved profile name.
            SelectedProfile = null;

            profileSpaces.Clear();
            // The field is reset directly, bypassing the setter, which would start a profile
            // refresh; the saved name and the notification are handled on the next lines.
            selectedProfileSpace = null;
            Settings.SetParameter(ParameterIDs.SelectedProfileSpace, string.Empty);
            OnPropertyChanged("SelectedProfileSpace");

            // An empty host and a port of -1 make OnCanRefreshProfiles false, which disables both
            // refresh commands until the next completed refresh.
            CacheHostAndPort(string.Empty, -1);
        }

        #region Private stuff

        private ICommand refreshProfilesCommand;
        private ICommand refreshProfileSpacesCommand;

        private string cachedHost = string.Empty;
        /// <summary>
        /// -1 means no port is remembered.
        /// </summary>
        private int cachedPort = -1;

        private bool OnCanRefreshProfiles()
        {
            // True only once a refresh has cached a non-empty host and a port of zero or more.
            var seemsOkay = !string.IsNullOrEmpty(cachedHost) && cachedPort > -1;
            return seemsOkay;
        }
        private void OnRefreshProfilesCommand()
        {
            // The can-execute test is checked again here, so a direct call with nothing cached
            // does nothing.
            if (!OnCanRefreshProfiles()) return;

            // OnCanRefreshProfiles has already ruled out -1, so this cast gives back the port the
            // last refresh cached.
            RefreshProfiles(cachedHost, (uint)cachedPort);
        }
        private void OnRefreshProfileSpacesCommand()
        {
            if (!OnCanRefreshProfiles()) return;

            RefreshProfileSpaces(cachedHost, (uint)cachedPort);
        }
        private void CacheHostAndPort(string host, int port)
        {
            cachedHost = host;
            cachedPort = port;
        }
        #endregion
    }
}
#pragma warning restore CS1591
