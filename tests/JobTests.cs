using System.IO;
using System.Windows;
using Xunit;

namespace Tests
{
    /// <summary>One test a job of shared/JOBS.md, through the device's input.</summary>
    public class JobTests : PhoneTest
    {
        [Fact]
        public void Start_CreatesTheDataAndKeepsItOnLaterStarts()
        {
            Assert.StartsWith("== /MainPage.xaml ==\n月份列表\n[appbar.add.rest]\nmenu: 删除数据 | 历史统计 | 密码设置 | 关于\n", Phone.Screen());
            Assert.True(File.Exists(Path.Combine(Storage, "data.sdf")));
            NewMonth("2026-10-09");
            NewMonth("2026-11-03");
            Assert.Contains("月份列表\n- [2026年11月]\n- [2026年10月]\n", Restart());
        }

        [Fact]
        public void PasscodeLock_OpensOnlyWithTheRightCode()
        {
            SetCode("abc1");
            var locked = Restart();
            Assert.Contains("请输入密码：\ncode: «»\n[进入]", locked);
            Assert.DoesNotContain("月份列表", locked);
            Assert.Contains("menu: 删除数据 | 历史统计 | 密码设置 | 关于 (off)", locked);
            var wrong = Do("type code abc2", "tap 进入");
            Assert.Contains("message: 密码错误！\n", wrong);
            Assert.Contains("code: «»", wrong);
            var open = Do("type code abc1", "tap 进入");
            Assert.Contains("月份列表", open);
            Assert.DoesNotContain("请输入密码", open);
        }

        [Fact]
        public void PasscodeHint_ShowsTheSavedHintOrSaysThereIsNone()
        {
            SetCode("abc1");
            Restart();
            Assert.Contains("message: 未设置提示\n", Do("tap 密码提示"));
            Do("type code abc1", "tap 进入", "tap 密码设置", "type oricode abc1", "type newcode1 abc1", "type newcode2 abc1", "type tishi 生日", "tap 保存", "back");
            Restart();
            Assert.Contains("message: 生日\n", Do("tap 密码提示"));
        }

        [Fact]
        public void NewMonth_AddsTheMonthNewestFirstAndRefusesOneAlreadyListed()
        {
            Assert.Contains("choseDate: «", Do("tap appbar.add.rest"));
            var added = Do("pick choseDate 2026-11-20", "tap 确定");
            Assert.Contains("tray: 新建月份记录成功！\n月份列表\n- [2026年11月]\n", added);
            Assert.Contains("tray: 新建月份记录成功！", Do("tap appbar.add.rest"));
            Assert.DoesNotContain("tray:", Do("tap 取消"));
            NewMonth("2026-12-31");
            Assert.Contains("- [2026年12月]\n- [2026年11月]\n", NewMonth("2025-01-01"));
            var same = NewMonth("2026-11-01");
            Assert.Contains("message: 记录已存在！\n", same);
            Assert.Contains("[取消]", same);
            Assert.Contains("- [2026年12月]\n- [2026年11月]\n- [2025年01月]\n", Do("tap 取消"));
            Do("tap appbar.add.rest");
            var closed = Do("back");
            Assert.Contains("== /MainPage.xaml ==\n月份列表", closed);
            Assert.False(Phone.Closed);
        }

        [Fact]
        public void OpenMonth_ShowsItsSpendingAndIncomeNewestFirst()
        {
            NewMonth("2026-11-01");
            NewMonth("2026-12-01");
            Do("tap 2026年11月");
            AddEntry("9", "2026-11-30");
            Do("back", "tap 2026年12月");
            AddEntry("12", "2026-12-02");
            AddEntry("30", "2026-12-20", "交通");
            Do("select pivot 1");
            AddEntry("5000", "2026-12-10");
            Do("back");
            var month = Do("tap 2026年12月");
            Assert.Contains("pivot: *支出* | 收入 | 统计\n- [交通 30 2026-12-20]\n- [餐饮 12 2026-12-02]\nappbar:", month);
            Assert.Contains("pivot: 支出 | *收入* | 统计\n- [工资 5000 2026-12-10]\nappbar:", Do("select pivot 1"));
        }

        [Fact]
        public void AddEntry_SavesItWithItsCategoryAndShowsItInDateOrder()
        {
            NewMonth("2026-12-01");
            Do("tap 2026年12月");
            AddEntry("12", "2026-12-02");
            var form = Do("tap 添加");
            Assert.Contains("== /additem.xaml?isOut=yes ==\n2026年12月\n添加支出\n支出时间：", form);
            var saved = Do("type money 30.5", "pick choseDate 2026-12-20", "tap 医疗", "type des 看病", "tap 确定");
            Assert.Contains("tray: 添加成功！", saved);
            Assert.Contains("money: «»", saved);
            Assert.Contains("des: «»", saved);
            Assert.Contains("- [医疗 30.5 2026-12-20]\n- [餐饮 12 2026-12-02]\n", Do("back"));
            Assert.Contains("添加收入\n收入时间：", Do("select pivot 1", "tap 添加"));
            Assert.Contains("*收入* | 统计\n- [投资 800 2026-12-03]\n", AddEntry("800", "2026-12-03", "投资"));
        }

        [Fact]
        public void EntryDetails_SlideInAndOut()
        {
            NewMonth("2026-12-01");
            Do("tap 2026年12月");
            AddEntry("45", "2026-12-09", "交通", "打车");
            var details = Do("tap 交通 45");
            Assert.Contains("2026年12月09日\n交通支出：45\n备注：打车\n[关闭]\n", details);
            Assert.DoesNotContain("appbar", details);
            Assert.Contains("pivot: *支出* | 收入 | 统计\n- [交通 45 2026-12-09]\nappbar:", Do("tap 关闭"));
            Do("tap 交通 45");
            var back = Do("back");
            Assert.Contains("== /Detials.xaml ==\n明细\npivot:", back);
            Assert.DoesNotContain("备注：打车", back);
        }

        [Fact]
        public void DeleteEntry_AfterConfirmingRemovesItFromTheListAndTheData()
        {
            NewMonth("2026-12-01");
            Do("tap 2026年12月");
            AddEntry("12", "2026-12-02");
            AddEntry("30", "2026-12-20");
            Assert.Contains("appbar: [添加] [删除] (off)", Phone.Screen());
            Assert.Contains("> [餐饮 30 2026-12-20]\n- [餐饮 12 2026-12-02]\nappbar: [添加] [删除]\n", Do("select OutList 0"));
            var kept = Do("cancel", "tap 删除");
            Assert.Contains("message: 删除? 确定删除此项支出记录吗? -> cancel", kept);
            Assert.Contains("> [餐饮 30 2026-12-20]", kept);
            var deleted = Do("ok", "tap 删除");
            Assert.Contains("tray: 删除记录成功！", deleted);
            Assert.Contains("- [餐饮 12 2026-12-02]\nappbar: [添加] [删除] (off)", deleted);
            Restart();
            Assert.DoesNotContain("2026-12-20", Do("tap 2026年12月"));
        }

        [Fact]
        public void SpendingStatistics_ShowTheTotalAndEachCategory()
        {
            NewMonth("2026-12-01");
            Assert.Contains("message: 支出记录为空，无意义的统计！", Do("tap 2026年12月", "select pivot 2", "tap 查看支出"));
            Do("select pivot 0");
            AddEntry("25", "2026-12-02");
            AddEntry("75", "2026-12-03", "交通");
            var stats = Do("select pivot 2", "tap 查看支出");
            Assert.Contains("== /CalcPage.xaml ==\n2026年12月支出统计\nimgBing: Blue 75.", stats);
            Assert.Contains("red: bar 50\ngreen: bar 0\nblue: bar 150\n", stats);
            Assert.Contains("餐饮\n25\n25%\n服饰\n0\n0%\n交通\n75\n75%\n", stats);
            Assert.Contains("总支出： 100", stats);
        }

        [Fact]
        public void IncomeStatistics_ShowTheTotalTheBalanceAndEachCategory()
        {
            NewMonth("2026-12-01");
            Assert.Contains("message: 收入记录为空，无意义的统计！", Do("tap 2026年12月", "select pivot 2", "tap 查看收入"));
            Do("select pivot 0");
            AddEntry("400", "2026-12-02");
            Do("select pivot 1");
            AddEntry("3000", "2026-12-05");
            AddEntry("1000", "2026-12-06", "其它");
            var stats = Do("select pivot 2", "tap 查看收入");
            Assert.Contains("== /CountInPage.xaml ==\n2026年12月收入统计\nimgBing: Red 75.", stats);
            Assert.Contains("工资\n3000\n75%\n投资\n0\n0%\n其它\n1000\n25%\n总收入： 4000\n节余： 3600\n", stats);
        }

        [Fact]
        public void History_ShowsEachMonthAndTheTotals()
        {
            NewMonth("2026-11-01");
            NewMonth("2026-12-01");
            Do("tap 2026年11月");
            AddEntry("100", "2026-11-02");
            Do("back", "tap 2026年12月", "select pivot 1");
            AddEntry("800", "2026-12-02");
            var history = Do("back", "tap 历史统计");
            Assert.Contains("总收入：800\n总支出：100\n总节余：700\n", history);
            Assert.Contains("- 2026年12月 收入： 800 支出： 0 节余： 800\n- 2026年11月 收入： 0 支出： 100 节余： -100\n", history);
        }

        [Fact]
        public void DeleteMonths_RemovesTheCheckedMonthsAfterConfirming()
        {
            NewMonth("2026-10-01");
            NewMonth("2026-11-01");
            NewMonth("2026-12-01");
            Assert.Contains("message: 请选择要删除的月份！", Do("tap 删除数据", "tap 删除"));
            Assert.Contains("- [ ] 2026年12月\n- [x] 2026年11月\n- [x] 2026年10月\n", Do("tap 2026年11月", "tap 2026年10月"));
            Assert.Contains("-> cancel", Do("cancel", "tap 删除"));
            var deleted = Do("ok", "tap 删除");
            Assert.Contains("tray: 数据删除成功", deleted);
            Assert.Contains("[ ] 全选\n- [ ] 2026年12月\nappbar:", deleted);
            Assert.Contains("[ ] 全选\nappbar:", Do("tap 全选", "ok", "tap 删除"));
            Assert.Contains("月份列表\n[appbar.add.rest]", Restart());
        }

        [Fact]
        public void PasscodeSettings_FirstSettingThenChange()
        {
            var first = Do("tap 密码设置");
            Assert.Contains("[ ] 密码保护\n密码设置   *为必填内容\n*请输入密码：", first);
            Assert.DoesNotContain("oricode", first);
            var saved = Do("type newcode1 abc1", "type newcode2 abc1", "tap 保存");
            Assert.Contains("message: 密码设置成功，请记牢！", saved);
            Assert.Contains("密码修改   *为必填内容\n*请输入原密码：\noricode: «»\n*请输入新密码：", saved);
            Assert.Contains("message: 原密码不正确！", Do("type oricode zzz", "type newcode1 abc2", "type newcode2 abc2", "tap 保存"));
            Assert.Contains("message: 密码设置成功，请记牢！", Do("type oricode abc1", "type newcode1 abc2", "type newcode2 abc2", "tap 保存"));
            Do("tap 密码保护", "back");
            Restart();
            Assert.Contains("月份列表", Do("type code abc2", "tap 进入"));
        }

        [Fact]
        public void About_OpensFromTheMenu()
        {
            Assert.Contains("== /AboutPage.xaml ==\n关于\n", Do("tap 关于"));
        }

        [Fact]
        public void ErrorPage_ShowsAnUncaughtExceptionAndCopiesIt()
        {
            NewMonth("2026-12-01");
            File.Delete(Path.Combine(Storage, "data.sdf"));
            var error = Do("tap 2026年12月");
            Assert.StartsWith("== /ErrorPage.xaml ==\n", error);
            Assert.Contains("错误\nSQLite Error 1: 'no such table: MoneyInfo'.\n[复制]\n", error);
            Assert.False(Phone.Closed);
            Assert.Contains("message: 已复制到系统剪切板", Do("tap 复制"));
            Assert.Equal("SQLite Error 1: 'no such table: MoneyInfo'.", Clipboard.GetText());
        }

        [Fact]
        public void LeaveAndReturn_BringsBackThePagesAndTheirInputs()
        {
            NewMonth("2026-12-01");
            Assert.Contains("[确定]\n[取消]", Do("tap appbar.add.rest", "leave"));
            Do("tap 取消", "tap 2026年12月");
            AddEntry("45", "2026-12-09", "交通", "打车");
            Assert.Contains("2026年12月09日\n交通支出：45\n备注：打车\n[关闭]", Do("tap 交通 45", "leave"));
            var form = Do("tap 关闭", "tap 添加", "type money 66", "tap 日杂", "leave");
            Assert.Contains("2026年12月\n添加支出", form);
            Assert.Contains("money: «66»", form);
            Assert.Contains("(o) 日杂", form);
            Assert.Contains("tray: 添加成功！", Do("pick choseDate 2026-12-11", "tap 确定"));
            Assert.Contains("- [日杂 66 2026-12-11]\n- [交通 45 2026-12-09]\n", Do("back"));
            Do("back", "tap 密码设置", "type newcode1 abc1", "type tishi 提示");
            var settings = Do("leave");
            Assert.Contains("newcode1: «****»", settings);
            Assert.Contains("tishi: «提示»", settings);
            Assert.Contains("月份列表\n- [2026年12月]", Do("back"));
            SetCode("abc1");
            Restart();
            Assert.Contains("请输入密码：", Do("leave"));
            var open = Do("type code abc1", "tap 进入", "leave");
            Assert.Contains("月份列表", open);
            Assert.DoesNotContain("请输入密码", open);
        }
    }
}
