/*
 * Holds the settings page state as plain fields set by the constructor. LobbySettingsWidget copies
 * it field by field and compares every field but spid and appVersion to decide whether the user
 * changed anything.
 */
using Dramevio.Core;

namespace Dramevio.UI.Widgets
{
    /// <summary>
    /// What the settings page shows: the audio, video and language choices and the about texts.
    /// </summary>
    public class SettingsWidgetView
    {
        public bool sfxEnabled;
        public float sfxVolume;
        public bool musicEnabled;
        public float musicVolume;
        public bool preLoadVideo;
        public AppSettings.VideoQualities videoQuality;
        public LanguageCode language;
        /// <summary>
        /// These two are only displayed, so a difference in them alone never counts as a change.
        /// </summary>
        public string spid;
        public string appVersion;

        /// <summary>
        /// Callers pass the values by position, so two parameters of the same type given in the
        /// wrong order would be swapped without any error.
        /// </summary>
        public SettingsWidgetView(bool sfxEnabled, float sfxVolume, bool musicEnabled, float musicVolume, bool preLoadVideo,
            AppSettings.VideoQualities videoQuality, LanguageCode language, string spid, string appVersion)
        {
            this.sfxEnabled = sfxEnabled;
            this.sfxVolume = sfxVolume;
            this.musicEnabled = musicEnabled;
            this.musicVolume = musicVolume;
            this.preLoadVideo = preLoadVideo;
            this.videoQuality = videoQuality;
            this.language = language;
            this.spid = spid;
            this.appVersion = appVersion;
        }
    }
}
