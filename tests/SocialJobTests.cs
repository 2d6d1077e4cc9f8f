using System;
using System.IO;
using System.Linq;
using PitayaServer;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The retention and social jobs from an app started as Unity starts it: the inbox.
    public class SocialJobTests
    {
        [Fact]
        public void AHeartAFriendSentIsClaimedInTheInbox()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            var uid = PlayerPrefs.GetString("pitaya_user_id", "");
            Assert.NotEqual("", uid);
            var server = LocalPitayaServer.Shared;
            var login = System.Text.Json.Nodes.JsonNode.Parse(server.Handle("{\"api\":\"user/login\",\"uid\":\"\"}"));
            var friend = (string)login["content"]["user_id"];
            Assert.Contains("\"status\":200", server.Handle("{\"api\":\"mail/send\",\"uid\":\"" + friend + "\",\"args\":{\"type\":\"heart\",\"fids\":\"" + uid + "\",\"num\":1}}"));
            // A player who has seen the opening story: Start on the title goes to the map and its HUD.
            user.storyPlayedData.Add("1");
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(60);
            var energy = user.energy;

            var view = UnityEngine.Object.FindObjectOfType<MailView>();
            Assert.NotNull(view);
            // The HUD's mail button opens the inbox, which lists the box on the backend.
            Boot.Run(120);
            view.OnMail();
            Boot.Run(120);
            var item = UnityEngine.Object.FindObjectsOfType<MailItem>().FirstOrDefault(i => i.mailData != null && i.mailData.type == "heart");
            Assert.NotNull(item);
            view.OnReceiveHeart(item);
            Boot.Run(30);

            Assert.Equal(energy + 1, user.energy);
            Assert.DoesNotContain("\"heart\"", server.Handle("{\"api\":\"mail/list\",\"uid\":\"" + uid + "\"}"));
        }
    }
}
