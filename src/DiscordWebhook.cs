/*
 * Builds an error report from an ExceptionData, with its title, its message and then the exception
 * message and stack trace in a Markdown code block, and posts it as UTF-8 JSON through
 * WebManager.client to the URL QuaroLia.Server gives for discordWebhookUrl. The returned task is
 * not awaited here.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class DiscordWebhook
{
    public class Message
    {
        public string content;
    }

    public static Task<HttpResponseMessage> SendErrorReport(ExceptionData data)
    {
        Message message = new Message() { content = $"**{data.infoTitle}**\n{data.infoMessage}\n```{data.exceptionMessage}\n{data.exceptionStackTrace}```" };
        return WebManager.client.PostAsync(QuaroLia.Server(QuaroLia.discordWebhookUrl), new StringContent(JsonUtility.ToJson(message), Encoding.UTF8, "application/json"));
    }
}
