using System.IO;
using System.Security;
using System.Text;
using Xunit;

namespace Game.Tests
{
	public class ZzJ11TempDump : GameSession
	{
		static void Node(StringBuilder sb, string key, string text)
		{
			if (string.IsNullOrEmpty(text)) return;
			text = text.Trim().Replace("\r", "").Replace("\n", "\\n");
			sb.Append("      <DictionaryNode Key=\"" + key + "\"><Text>" + SecurityElement.Escape(text).Replace("&apos;", "'").Replace("&quot;", "\"") + "</Text></DictionaryNode>\n");
		}

		[Fact]
		public void Dump()
		{
			StartNewGame(false);
			StringBuilder sb = new StringBuilder();
			foreach (Objective o in AMCore.Instance.objectiveManager.objectiveContent.objectives)
			{
				string p = o.ID == 19190 ? "Objective1919_1" : o.ID == 19191 ? "Objective1919_2" : "Objective" + o.year;
				Node(sb, p + "Title", o.title);
				Node(sb, p + "Description", o.description);
				for (int i = 0; i < o.subobjectives.Count; i++)
				{
					Node(sb, p + "Sub" + (i + 1) + "Title", o.subobjectives[i].task);
					Node(sb, p + "Sub" + (i + 1) + "Description", o.subobjectives[i].advisorText);
				}
				if (o.tip_description != null)
				{
					Node(sb, p + "TimelineTitle", o.tip_title);
					Node(sb, p + "TimelineDescription", o.tip_description);
				}
			}
			File.WriteAllText("/tmp/j11-objective-keys.xml", sb.ToString());
		}
	}
}
