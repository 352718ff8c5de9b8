/*
 * Holds the project's fixed links and Discord data and opens them through Process.Start. Server
 * lets an environment variable redirect a URL to another host. DiscordMinisterium keeps the
 * developer list, looks up entries by username or id, and builds user links from an entry's id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class QuaroLia
{
    public static readonly string invitationLink = "https://discord.gg/exampleinvite";
    public static readonly string ServerLink = "discord://discord.com/channels/100000000000000000";
    public static readonly string websiteUrl = "https://quarolia.example/";
    public static readonly string githubUrl = "https://github.com/QuaroLia/";
    public static readonly string discordWebhookUrl = "https://discord.com/api/webhooks/100000000000000030/webhook-token";

    public static string Server(string url)
    {
        string server = Environment.GetEnvironmentVariable("SCHOOLAPP_SERVER");
        if (string.IsNullOrEmpty(server) || url == null)
            return url;
        return server.TrimEnd('/') + new Uri(url).PathAndQuery;
    }

    public static void OpenQuaroLia()
    {
        Process.Start(ServerLink);
    }

    public static void OpenInvitation()
    {
        Process.Start(invitationLink);
    }

    public class DiscordMinisterium {

        public static readonly string channelID = "discord://discord.com/channels/100000000000000000/100000000000000010/100000000000000020";
        public static readonly string userUrl = "discord://discord.com/users/";

        public static readonly Developer dev_ElviLix = new Developer()
        {
            username = "ElviLix",
            discriminator = "0001",
            id = "200000000000000001"
        };

        public static readonly Developer dev_DorvaVo = new Developer()
        {
            username = "DorvaVo",
            discriminator = "0002",
            id = "200000000000000002"
        };

        public static readonly Developer dev_Evmevan = new Developer() {
            username = "Evmevan",
            discriminator = "0003",
            id = "200000000000000003"
        };

        /// <summary>
        /// The username stored here, not the field name, is what GetDeveloper compares against.
        /// </summary>
        public static readonly Developer dev_BockWurst = new Developer()
        {
            username = "PixelFox",
            discriminator = "0004",
            id = "200000000000000004"
        };

        public static List<Developer> developers = new List<Developer>() {
            dev_ElviLix,
            dev_DorvaVo,
            dev_Evmevan,

            dev_BockWurst
        };

        public class Developer
        {
            public string username;
            public string discriminator;
            public string id;
        }

        /// <summary>
        /// This is a linear search with an exact, case-sensitive comparison. It returns the first
        /// matching entry, or null when none matches.
        /// </summary>
        public static Developer GetDeveloper(string name) {

            foreach (Developer dev in developers) {
                if (dev.username == name)
                    return dev;
            }

            return null;
        }

        /// <summary>
        /// This works like GetDeveloper but matches the id string, and also returns null when
        /// nothing matches.
        /// </summary>
        public static Developer GetDeveloperById(string id)
        {

            foreach (Developer dev in developers)
            {
                if (dev.id == id)
                    return dev;
            }

            return null;
        }

        public static void OpenDeveloper(Developer dev) {
            // The link is userUrl followed by the id, so dev must not be null.
            Process.Start(userUrl + dev.id);
        }

        public static void OpenDiscordMinisterium() {
            Process.Start(channelID);
        }
    }
}
