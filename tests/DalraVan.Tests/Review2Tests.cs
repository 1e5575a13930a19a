using DalraVan.Modules.Notification;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Tests;

[Collection("db")]
public class Review2Tests : IClassFixture<NotifyServersFixture>
{
    readonly NotifyServersFixture s;

    public Review2Tests(DbFixture db, NotifyServersFixture servers) => s = servers;

    [Fact]
    public void Telegram_relay_is_reached_through_its_setting()
    {
        // telegram_url "0" switches to the relay host, whose address is the setting telegram_relay_url.
        SettingModel.set("telegram_relay_url", s.Telegram.Url);
        SettingModel.set("telegram_url", "0");
        SettingModel.set("telegram_api_url", "http://127.0.0.1:9/bot");
        SettingModel.set("telegram_bot_token", s.Telegram.Token);
        SettingModel.set("telegram_channel_name", "@office");
        try
        {
            Assert.True(new TelegramBot().text("رله"));
            Assert.Contains("رله", s.Telegram.Received.Last().Fields["text"]);
        }
        finally { SettingModel.set("telegram_url", "1"); SettingModel.set("telegram_api_url", s.Telegram.Url); }
    }
}
