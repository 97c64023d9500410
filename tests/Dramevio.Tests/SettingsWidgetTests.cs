/*
 * Checks that LobbySettingsWidget shows a SettingsWidgetView without raising OnSettingsViewChange,
 * while each real user change in its sound views raises exactly one event carrying the whole
 * updated view. The sfx slider is wired to its view by hand, and the test then drives the views'
 * handlers directly.
 */
using System.Collections.Generic;
using Dramevio.Core;
using Dramevio.UI.Widgets;
using Xunit;

namespace Dramevio.Tests
{
    public class SettingsWidgetTests : World
    {
        [Fact]
        public void SetupShowsTheValuesSilentlyAndEachUserChangeRaisesOneUpdatedView()
        {
            var widget = Prefab.Make<LobbySettingsWidget>();
            var sfx = Prefab.Get<AudioSettingsView>(widget, "_sfxView");
            var music = Prefab.Get<AudioSettingsView>(widget, "_musicView");
            var sfxSlider = Prefab.Get<UISlider>(sfx, "_slider");
            // Hooking onChange to SliderValueChange lets a change of the slider value call back
            // into the sfx view.
            sfxSlider.onChange.Add(new EventDelegate(sfx, "SliderValueChange"));
            var views = new List<SettingsWidgetView>();
            widget.OnSettingsViewChange += view => views.Add(view);
            widget.Show();
            Frames(1);

            widget.Setup(new SettingsWidgetView(true, 0.5f, false, 0.8f, true, AppSettings.VideoQualities.Medium, LanguageCode.en_US, "SPID 7", "App Version 3"));
            Assert.Empty(views);
            Assert.Equal(0.5f, sfxSlider.value);
            // Music is off in the view passed to Setup, so its slider is hidden.
            Assert.False(Prefab.Get<UISlider>(music, "_slider").gameObject.activeSelf);
            Assert.Equal("SPID 7", Prefab.Get<AboutSettingsView>(widget, "_aboutView").Spid);

            sfx.SliderValueChange(0.25f);
            var changed = Assert.Single(views);
            Assert.Equal(0.25f, changed.sfxVolume);
            Assert.Equal(0.25f, sfxSlider.value);
            // Repeating the same volume adds no event, so the music button click makes the count
            // 2, not 3.
            sfx.SliderValueChange(0.25f);
            music.ControlBtnClick();

            Assert.Equal(2, views.Count);
            Assert.True(views[1].musicEnabled);
            Assert.Equal(0.25f, views[1].sfxVolume);
            // The second event still holds the earlier sfx volume and the quality from Setup, so
            // every event carries the full current state rather than only the changed field.
            Assert.Equal(AppSettings.VideoQualities.Medium, views[1].videoQuality);
            Assert.True(Prefab.Get<UISlider>(music, "_slider").gameObject.activeSelf);
        }
    }
}
