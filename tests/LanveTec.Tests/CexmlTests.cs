using LanveTec.EvneRex.COEA;
using Xunit;

namespace LanveTec.Tests
{
	public class CexmlTests
	{
		[Fact]
		public void TextAndAttributesWithMarkupCharactersReadBack()
		{
			CEXML doc = new CEXML();
			doc.AddMessage("1 < 2 & \"3\" > 0");
			doc.SetAttribute("title", "a<b & 'c' \"d\"");

			CEXML back = new CEXML(doc.Xml());

			Assert.True(back.IsValid());
			Assert.Equal("a<b & 'c' \"d\"", back.GetAttribute("title"));
			Assert.Contains("<message>1 &lt; 2 &amp; \"3\" &gt; 0</message>", doc.Xml());
		}
	}
}
