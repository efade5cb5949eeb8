using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The rules that the jobs rest on, through the device's input.</summary>
    public class RuleTests : PhoneTest
    {
        [Fact]
        public void AddItem_ChecksInOrderNoteAmountDateFormatAndLimit()
        {
            NewMonth("2026-12-01");
            Do("tap 2026年12月", "tap 添加", "type des " + new string('字', 51));
            Assert.Contains("message: 备注请控制在50字以内!", Do("tap 确定"));
            Assert.Contains("message: 金额不能为空!", Do("type des 午饭", "type money  ", "tap 确定"));
            Assert.Contains("message: 日期不在当月范围内!", Do("type money 0.5", "pick choseDate 2026-11-30", "tap 确定"));
            var format = Do("pick choseDate 2026-12-31", "tap 确定");
            Assert.Contains("message: 请输入正确的金额~", format);
            Assert.Contains("money: «0.5»", format);
            Assert.Contains("message: 单笔金额不得超过100000000元~", Do("type money 100000000", "tap 确定"));
            var saved = Do("type money 99999999.99", "type des  ", "tap 确定");
            Assert.Contains("tray: 添加成功！", saved);
            Assert.Contains("2026年12月31日\n餐饮支出：99999999.99\n备注：无备注\n", Do("back", "tap 餐饮 99999999.99"));
        }

        [Fact]
        public void SettingsPage_ChecksTheCodesAndStoresProtectionOnlyWithACode()
        {
            Do("tap 密码设置");
            Assert.Contains("message: 密码不能为空", Do("tap 保存"));
            Assert.Contains("message: 密码格式错误", Do("type newcode1 abcdefghijk", "type newcode2 abcdefghijk", "tap 保存"));
            var hint = Do("type newcode1 abc", "type newcode2 abc", "type tishi 一二三四五六七八九十一二三", "tap 保存");
            Assert.Contains("message: 提示信息过长", hint);
            Assert.Contains("newcode2: «***»\n密码提示：\ntishi: «»", hint);
            var mismatch = Do("type newcode2 abd", "tap 保存");
            Assert.Contains("message: 两次输入密码不一致！", mismatch);
            Assert.Contains("newcode1: «»", mismatch);
            Assert.Contains("[ ] 密码保护", Do("tap 密码保护", "back", "tap 密码设置"));
            Do("type newcode1 abc", "type newcode2 abc", "tap 保存", "back");
            Assert.DoesNotContain("请输入密码", Restart());
            Assert.Contains("message: 新密码输入不一致！", Do("tap 密码设置", "type oricode abc", "type newcode1 abc", "type newcode2 abd", "tap 保存"));
        }

        [Fact]
        public void OrderedInserts_KeepMonthsAndEntriesNewestFirst()
        {
            NewMonth("2026-10-01");
            NewMonth("2026-12-01");
            Assert.Contains("- [2026年12月]\n- [2026年11月]\n- [2026年10月]\n", NewMonth("2026-11-01"));
            Assert.Contains("- [2026年12月]\n- [2026年11月]\n- [2026年10月]\n", Restart());
            Do("tap 2026年12月");
            AddEntry("1", "2026-12-10");
            AddEntry("2", "2026-12-01");
            AddEntry("3", "2026-12-20");
            AddEntry("4", "2026-12-15");
            var list = AddEntry("5", "2026-12-10");
            Assert.Contains("- [餐饮 3 2026-12-20]\n- [餐饮 4 2026-12-15]\n- [餐饮 5 2026-12-10]\n- [餐饮 1 2026-12-10]\n- [餐饮 2 2026-12-01]\n", list);
        }

        [Fact]
        public void MonthDelete_RemovesOnlyThatMonthsEntries()
        {
            NewMonth("2026-11-01");
            NewMonth("2026-12-01");
            NewMonth("2027-01-01");
            Do("tap 2026年11月");
            AddEntry("30", "2026-11-30");
            Do("back", "tap 2027年01月");
            AddEntry("1", "2027-01-01");
            Do("back", "tap 2026年12月");
            AddEntry("1", "2026-12-01");
            Do("select pivot 1");
            AddEntry("9000", "2026-12-31");
            Do("back", "tap 删除数据", "tap 2026年12月", "ok", "tap 删除", "back");
            NewMonth("2026-12-01");
            Assert.Contains("pivot: *支出* | 收入 | 统计\nappbar:", Do("tap 2026年12月"));
            Assert.Contains("pivot: 支出 | *收入* | 统计\nappbar:", Do("select pivot 1"));
            Assert.Contains("- [餐饮 30 2026-11-30]", Do("back", "tap 2026年11月"));
            Assert.Contains("- [餐饮 1 2027-01-01]", Do("back", "tap 2027年01月"));
        }

        [Fact]
        public void CountAll_SumsEachCategoryOfItsOwnKind()
        {
            NewMonth("2026-12-01");
            Do("tap 2026年12月");
            string[] spending = { "餐饮", "服饰", "交通", "医疗", "日杂", "通信", "投资", "其它" };
            for (int i = 0; i < spending.Length; i++) AddEntry((i + 1).ToString(), "2026-12-0" + (i + 1), spending[i]);
            Do("select pivot 1");
            AddEntry("100", "2026-12-01", "工资");
            AddEntry("100", "2026-12-02", "投资");
            AddEntry("200", "2026-12-03", "其它");
            var outStats = Do("select pivot 2", "tap 查看支出");
            for (int i = 0; i < spending.Length; i++) Assert.Contains(spending[i] + "\n" + (i + 1) + "\n", outStats);
            Assert.Contains("总支出： 36", outStats);
            var inStats = Do("back", "tap 查看收入");
            Assert.Contains("工资\n100\n25%\n投资\n100\n25%\n其它\n200\n50%\n总收入： 400\n节余： 364\n", inStats);
        }

        [Fact]
        public void Pie_GivesEachSliceItsShareOfPixelsAndBarsTheirHeight()
        {
            NewMonth("2026-12-01");
            Do("tap 2026年12月");
            AddEntry("10", "2026-12-01", "餐饮");
            AddEntry("20", "2026-12-02", "交通");
            AddEntry("10", "2026-12-03", "其它");
            Do("select pivot 1");
            AddEntry("50", "2026-12-01", "投资");
            var stats = Do("select pivot 2", "tap 查看支出");
            var pie = Shares(stats);
            Assert.Equal(new[] { "Blue", "Gray", "Red" }, pie.Keys.OrderBy(k => k));
            Assert.InRange(pie["Blue"], 49.5, 50.5);
            Assert.InRange(pie["Red"], 24.5, 25.5);
            Assert.InRange(pie["Gray"], 24.5, 25.5);
            Assert.Contains("red: bar 50\ngreen: bar 0\nblue: bar 100\n", stats);
            Assert.Contains("gray: bar 50\n", stats);
            var income = Shares(Do("back", "tap 查看收入"));
            Assert.Equal(100.0, income["Green"]);
        }

        static System.Collections.Generic.Dictionary<string, double> Shares(string screen)
        {
            string line = screen.Split('\n').Single(l => l.StartsWith("imgBing: ", StringComparison.Ordinal));
            return line.Substring(9).Split(", ").Select(s => s.Split(' '))
                .ToDictionary(p => p[0], p => double.Parse(p[1].TrimEnd('%'), CultureInfo.InvariantCulture));
        }
    }
}
