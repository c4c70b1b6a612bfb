/*
 * Tests the app's user-center screens (sign-in, registration and password recovery) by driving the
 * UI through the AppTest helpers against a test Server. OpenLogin and OpenRegister navigate to a
 * page and assert they arrived, so each test starts from a known page. SignInWith and FillRegister
 * then fill the forms. Each test checks the UI, through page names and alert text, and also the
 * server side: the saved token in Auth.txt, the SmsCodes dictionary keyed by phone number, and
 * member records returned by Find.
 */
using System.IO;
using System.Threading;
using Xunit;

namespace DALVANIX.Tests
{
    public class UserCenterTests : AppTest
    {
        /// <summary>
        /// Reads the file again on every access, so it reflects whatever the last sign-in wrote;
        /// Server.MemberOf turns that content into the member record.
        /// </summary>
        string AuthFile => File.ReadAllText(Path.Combine(DataFolder, "Auth.txt"));

        void OpenLogin()
        {
            Start();
            Tap("<登录>");
            AssertPage("UserCenter.Login");
        }

        void SignInWith(string loginId, string password)
        {
            Type("请输入手机号码", loginId);
            Type("请输入登录密码", password);
            Tap("[立即登录]");
        }

        [Fact]
        public void SignInSavesTheTokenAndStaysSignedIn()
        {
            OpenLogin();
            SignInWith(Member1, "123456");
            AssertPage("UserCenter.Index");
            AssertShows("张明");
            Assert.Equal(Member1, Server.MemberOf(AuthFile)["LoginID"].ToString());

            // Restarting the app without signing in again and still reaching the friends page
            // shows that the saved token is reused.
            Start();
            AssertShows("<我>");
            Tap("<好友>");
            AssertPage("UserCenter.MyFriend");
        }

        [Fact]
        public void SignInWithAWrongPasswordShowsTheServersMessage()
        {
            OpenLogin();
            SignInWith(Member1, "wrong");
            AssertShows("alert: 提示 / 用户名或密码错误");
            Do("ok");
            AssertPage("UserCenter.Login");
        }

        [Fact]
        public void SignInWithAnEmptyFieldShowsThePagesMessage()
        {
            OpenLogin();
            // The password is left empty, so the alert comes from the page's own check before
            // anything is submitted.
            Type("请输入手机号码", Member1);
            Tap("[立即登录]");
            AssertShows("alert: 提示 / 密码不能为空！");
        }

        void OpenRegister()
        {
            OpenLogin();
            Tap("<我要注册>");
            AssertPage("UserCenter.RegisterNotice");
            Tap("[同意并注册]");
            AssertPage("UserCenter.Register");
        }

        void FillRegister(string card, string phone)
        {
            Type("请输入真实身份证号码", card);
            Type("请输入真实姓名", "周新");
            Type("请输入手机号码", phone);
            Type("请输入登录密码", "abc123");
            Type("再次输入登录密码", "abc123");
        }

        [Fact]
        public void RegisterWithTheSmsCodeSignsIn()
        {
            OpenRegister();
            FillRegister("110105199505051238", "13900000009");
            Tap("[获取验证码]");
            AssertShows("[已发送]");
            // The code is read from the server's record for this phone, so the request tap above
            // must come first.
            Type("请输入短信验证码", Server.SmsCodes["13900000009"]);
            Tap("[立即注册]");
            AssertShows("alert: 恭喜 / 注册成功！");
            Do("ok");
            AssertPage("UserCenter.Index");
            AssertShows("周新");
            Assert.Equal("13900000009", Server.MemberOf(AuthFile)["LoginID"].ToString());
        }

        [Fact]
        public void RegisterRefusesAWrongSmsCode()
        {
            OpenRegister();
            FillRegister("110105199505051238", "13900000009");
            Tap("[获取验证码]");
            Type("请输入短信验证码", "000");
            Tap("[立即注册]");
            AssertShows("alert: 提示 / 短信码不正确！");
            // Find returning null shows that no member record was created.
            Assert.Null(Server.Find("members", "LoginID", "13900000009"));
        }

        [Fact]
        public void RegisterRefusesABadIdCardNumber()
        {
            OpenRegister();
            // This number differs from the accepted one only in its last digit. It is refused
            // before any SMS is sent, so SmsCodes gets no entry.
            FillRegister("110105199505051230", "13900000009");
            Tap("[获取验证码]");
            AssertShows("alert: 提示 / 不是有效的身份证号码！");
            Assert.False(Server.SmsCodes.ContainsKey("13900000009"));
        }

        [Fact]
        public void RegisterRefusesATakenLoginId()
        {
            OpenRegister();
            FillRegister("110105199505051238", Member1);
            Tap("[获取验证码]");
            // An SMS code is still issued for the already-registered number, so the refusal
            // happens at the registration step.
            Type("请输入短信验证码", Server.SmsCodes[Member1]);
            Tap("[立即注册]");
            AssertShows("alert: 提示 / 该手机号码已注册");
        }

        [Fact]
        public void FindPasswordSetsANewPassword()
        {
            OpenLogin();
            Tap("<找回密码>");
            AssertPage("UserCenter.FindPwd");
            Type("请输入手机号码", Member1);
            // Makes the SMS request fail, which turns the button into a retry button; after
            // Failing is cleared, tapping it sends the code.
            Failing["SMSCode"] = true;
            Tap("[获取验证码]");
            AssertShows("[发送失败]");
            Failing.Clear();
            Tap("[发送失败]");
            AssertShows("[已发送]");
            // Switching to another member's phone while typing Member1's code makes the code
            // mismatch. The check below then confirms that member's password is unchanged.
            Type("请输入手机号码", "13800000002");
            Type("请输入短信验证码", Server.SmsCodes[Member1]);
            Type("请输入登录密码", "newpass");
            Type("再次输入登录密码", "newpass");
            Tap("[修改密码]");
            AssertShows("alert: 提示 / 短信码不正确！");
            Do("ok");
            Assert.Equal("123456", Server.Find("members", "LoginID", "13800000002")["LoginPwd"].ToString());
            // Restoring Member1's number makes the code match again, so the same form now
            // succeeds.
            Type("请输入手机号码", Member1);
            Tap("[修改密码]");
            AssertShows("alert: 提示 / 密码修改成功");
            Do("ok");
            AssertPage("UserCenter.Login");
            SignInWith(Member1, "newpass");
            AssertPage("UserCenter.Index");
        }
    }
}
