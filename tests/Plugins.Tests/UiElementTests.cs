using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Plugins.Tests.HostCall;

namespace Plugins.Tests
{
    // Runs on a fresh copy of the small test desktop, desktop.json, for each test.
    public class UiElementTests
    {
        /// <summary>
        /// The table's two row children as compact selectors: Desktop.Selector drops "children",
        /// and Formatting.None removes spacing.
        /// </summary>
        private const string Rows = "[{\"type\":\"row\",\"id\":1,\"text\":\"x\"},{\"type\":\"row\",\"id\":2,\"text\":\"y\"}]";

        public UiElementTests()
        {
            string desktop = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "desktop.json"), desktop);
            // The setting is process-wide; xUnit runs one class's tests one after another by
            // default, so they don't share a copy.
            Environment.SetEnvironmentVariable("UIROBOT_DESKTOP", desktop);
        }

        /// <summary>
        /// Prepends the class's full name and the method to the arguments, giving one host call.
        /// </summary>
        private static string Ui(string method, params object[] args)
        {
            return Call(new object[] { "UiElement.UiElementAuto", method }.Concat(args).ToArray());
        }

        [Fact]
        public void Version()
        {
            Assert.Equal("1.1.1.1", Ui("Version"));
        }

        [Fact]
        public void FindGivesASelectorThatFindsTheElementAgain()
        {
            // The returned selector holds every field but children, rect included, so passed back
            // it matches the same element.
            string found = Ui("Find", "{'value':'hello'}");
            Assert.Equal("{\"name\":\"edit\",\"value\":\"hello\",\"rect\":{\"x\":15,\"y\":30,\"width\":100,\"height\":20}}", found);
            Assert.Equal("hello", Ui("GetValue", found));
            Assert.Equal("{}", Ui("Find", "{'name':'none'}"));
        }

        [Fact]
        public void FindAllGivesEveryMatch()
        {
            Assert.Equal(Rows, Ui("FindAll", "{'type':'row'}"));
            Assert.Equal("[]", Ui("FindAll", "{'name':'none'}"));
        }

        [Fact]
        public void ExistsTellsWhetherTheElementIsThere()
        {
            Assert.Equal("true", Ui("Exists", "{'name':'list'}"));
            // Selector fields are compared with DeepEquals, so an items array of only "a" does not
            // equal the list's items and nothing matches.
            Assert.Equal("false", Ui("Exists", "{'name':'list','items':['a']}"));
        }

        [Fact]
        public void GetChildrenGivesTheChildrensSelectors()
        {
            Assert.Equal(Rows, Ui("GetChildren", "{'name':'table'}"));
        }

        [Fact]
        public void SetCheckIsSeenByGetCheck()
        {
            Assert.Equal("false", Ui("GetCheck", "{'name':'check'}"));
            // With no bCheck given, SetCheck is expected to check the box.
            Ui("SetCheck", "{'name':'check'}");
            Assert.Equal("true", Ui("GetCheck", "{'name':'check'}"));
            Ui("SetCheck", "{'name':'check'}", false);
            Assert.Equal("false", Ui("GetCheck", "{'name':'check'}"));
        }

        [Fact]
        public void SetSelectIsSeenByGetSelectByTextAndIndex()
        {
            Assert.Equal("[\"b\"]", Ui("GetSelect", "{'name':'list'}"));
            // Text that starts with "[" is parsed as an array; "a" and "c" become indexes 0 and 2,
            // as the next line checks.
            Ui("SetSelect", "{'name':'list'}", "[\"a\",\"c\"]");
            Assert.Equal("[0,2]", Ui("GetSelect", "{'name':'list'}", "index"));
            // "1" does not start with "[", so it is taken as one item, here by index.
            Ui("SetSelect", "{'name':'list'}", "1", "index");
            Assert.Equal("[\"b\"]", Ui("GetSelect", "{'name':'list'}", "text"));
            Assert.StartsWith("Exception in UiElement.SetSelect,", Ui("SetSelect", "{'name':'list'}", "z"));
            Assert.StartsWith("Exception in UiElement.GetSelect,", Ui("GetSelect", "{'name':'list'}", "value"));
        }

        [Fact]
        public void SetAttributeIsSeenByGetAttribute()
        {
            Ui("SetAttribute", "{'name':'edit'}", "tip", "Type here");
            Assert.Equal("Type here", Ui("GetAttribute", "{'name':'edit'}", "tip"));
            // A non-string attribute comes back as compact JSON.
            Assert.Equal("{\"x\":15,\"y\":30,\"width\":100,\"height\":20}", Ui("GetAttribute", "{'name':'edit'}", "rect"));
            Assert.Equal("Exception in UiElement.GetAttribute,Attribute not exist.", Ui("GetAttribute", "{'name':'edit'}", "none"));
            Assert.Equal("", Ui("GetAttribute", "{'name':'edit'}", "none", "{'bContinueOnError':true}"));
        }

        [Fact]
        public void SetValueIsSeenByGetValue()
        {
            Ui("SetValue", "{'name':'edit'}", "world");
            Assert.Equal("world", Ui("GetValue", "{'name':'edit'}"));
        }

        [Fact]
        public void GetRectIsRelativeToTheParentOrTheScreen()
        {
            // The default is relative to the parent: the edit's screen origin (15,30) minus its
            // parent's origin (10,20) gives (5,10).
            Assert.Equal("{\"x\":5,\"y\":10,\"width\":100,\"height\":20}", Ui("GetRect", "{'name':'edit'}"));
            Assert.Equal("{\"x\":15,\"y\":30,\"width\":100,\"height\":20}", Ui("GetRect", "{'name':'edit'}", "screen"));
        }

        [Fact]
        public void ScreenShotWritesAnImageOfTheElementsSize()
        {
            // The screenshot is given a bare file name, so it lands in the temporary folder; an
            // absolute path is expected to be refused.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            string file = Guid.NewGuid() + ".png";
            Ui("ScreenShot", "{'name':'edit'}", file);
            using (Image image = Image.FromFile(file))
            {
                Assert.Equal(new Size(100, 20), image.Size);
            }
            Assert.Equal("Exception in UiElement.ScreenShot,File path error.", Ui("ScreenShot", "{'name':'edit'}", "/tmp/" + file));
        }

        [Fact]
        public void DataScrapGivesTheFieldsOfEachChild()
        {
            // Each child row gives its fields in the order asked, text then id: ["x",1] and
            // ["y",2].
            Assert.Equal("[[\"x\",1],[\"y\",2]]", Ui("DataScrap", "{'name':'table'}", "['text','id']"));
        }

        [Fact]
        public void WaitReturnsOnceTheElementIsThereOrGone()
        {
            // Wait returns nothing, which the host prints as "null".
            Assert.Equal("null", Ui("Wait", "{'name':'edit'}", "show"));
            Assert.Equal("null", Ui("Wait", "{'name':'gone'}", "hide"));
            Ui("SetAttribute", "{'name':'check'}", "name", "gone");
            // After the rename nothing matches {'name':'check'}; Until tests the desktop before
            // the clock, so even a timeout of 0 succeeds.
            Assert.Equal("null", Ui("Wait", "{'name':'check'}", "hide", 0));
            // Until reads the desktop every 100 ms, so after 300 ms without a match it gives up.
            Assert.Equal("Exception in UiElement.Wait,Wait timed out.", Ui("Wait", "{'name':'check'}", "show", 300));
            Assert.Equal("null", Ui("Wait", "{'name':'check'}", "show", 300, "{'bContinueOnError':true}"));
        }

        [Fact]
        public async Task CallsCheckTheSelectorTheDelayAndTheElement()
        {
            Assert.Equal("Exception in UiElement.GetValue,Selector empty.", Ui("GetValue", ""));
            Assert.Equal("Exception in UiElement.SetValue,Selector empty.", Ui("SetValue", "{}", "v"));
            Assert.Equal("", Ui("GetValue", "{}", "{'bContinueOnError':true}"));
            Assert.Equal("Exception in UiElement.Exists,params error.", Ui("Exists", "{'name':'edit'}", "{'iDelayBefore':-1}"));
            Assert.Equal("false", Ui("Exists", "{'name':'edit'}", "{'iDelayAfter':-1,'bContinueOnError':true}"));
            // The failing lookup runs on another task while a second call runs here, so the two
            // host calls overlap and each must keep its own result.
            Task<string> missing = Task.Run(() => Ui("GetValue", "{'name':'none'}"));
            Assert.Equal("", Ui("GetValue", "{'name':'none'}", "{'bContinueOnError':true}"));
            Assert.Equal("Exception in UiElement.GetValue,Element not found.", await missing);
        }
    }
}
