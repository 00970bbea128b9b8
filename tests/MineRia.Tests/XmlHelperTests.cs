/*
 * Round-trips an Item through XmlHelper's file, string and stream serializers, using both the
 * object and the generic overloads. It also checks that a missing file or broken XML yields null,
 * and that broken XML is logged as an exception.
 */
using System.IO;
using Xunit;

namespace MineRia.Tests
{
    public class Item
    {
        public string Name;
        public int Count;
    }

    public class XmlHelperTests
    {
        static void AssertItem(Item item)
        {
            Assert.Equal("widget", item.Name);
            Assert.Equal(7, item.Count);
        }

        [Fact]
        public void ObjectsRoundTripThroughFileStringAndStream()
        {
            Item item = new Item { Name = "widget", Count = 7 };
            string file = Path.GetTempFileName();

            Assert.True(XmlHelper.Serialize((object)item, file));
            AssertItem(XmlHelper.Deserialize<Item>(file));
            Assert.True(XmlHelper.Serialize<Item>(item, file));
            AssertItem(XmlHelper.Deserialize<Item>(file));

            string xml;
            Assert.True(XmlHelper.SerializeToString(item, out xml));
            // The string form begins with an XML declaration that names utf-8.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", xml);
            AssertItem(XmlHelper.DeserializeFromString<Item>(xml));

            foreach (bool generic in new[] { false, true })
            {
                MemoryStream stream = new MemoryStream();
                Assert.True(generic ? XmlHelper.SerializeToStream<Item>(item, stream) : XmlHelper.SerializeToStream(item, stream));
                // The stream is rewound so reading starts at the beginning of what was just
                // written.
                stream.Position = 0;
                AssertItem(XmlHelper.DeserializeFromStream<Item>(stream));
            }
            File.Delete(file);
        }

        [Fact]
        public void MissingFileOrBrokenXmlGivesDefaultAndBrokenXmlIsLogged()
        {
            Assert.Null(XmlHelper.Deserialize<Item>(Path.Combine(Path.GetTempPath(), "no-such-file.xml")));

            // Drains the shared error queue so the next message must come from the broken XML.
            while (ErrorLog.GetNextMessage() != "")
            {
            }
            Assert.Null(XmlHelper.DeserializeFromString<Item>("<Item><Name>broken"));
            Assert.Contains("Exception: ", ErrorLog.GetNextMessage());
        }
    }
}
