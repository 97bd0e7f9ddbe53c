/*
 * Builds a three-airport world by hand and checks which connections of A the objective helper
 * classes as money losing, unpopular or money making, from one history entry each of income,
 * expense and popularity.
 */
using Xunit;

namespace Game.Tests
{
	// objectives: which routes count as losing money or unpopular, from their recent income, costs and passengers
	public class ObjectiveTests : WorldTest
	{
		[Fact]
		public void RuinousRoutesLoseMoneyAndUnwantedRoutesAreUnpopular()
		{
			AirportWO from = Airport("A");
			Airport("B").BasePopularitySlots = 40;
			Airport("C").BasePopularitySlots = 40;
			ConnectionData ruinous = new ConnectionData("A", "B"), even = new ConnectionData("A", "C");
			from.Connections.Add(ruinous);
			from.Connections.Add(even);
			// The ruinous route earns 10 against 100 costs with 2 popularity points against 40
			// slots; the even route takes 100 against 100 with 20 points and is neither losing nor
			// unpopular.
			ruinous.incomeHistory.AddValue(10);
			ruinous.expenseHistory.AddValue(100);
			ruinous.popularityPointsHistory.AddValue(2);
			even.incomeHistory.AddValue(100);
			even.expenseHistory.AddValue(100);
			even.popularityPointsHistory.AddValue(20);

			Assert.Equal(new[] { ruinous }, ObjectiveHelper.GetConnections(ObjectiveConnectionsType.moneyLosing, "A"));
			Assert.Equal(new[] { ruinous }, ObjectiveHelper.GetConnections(ObjectiveConnectionsType.relativeUnpopular, "A"));
			Assert.Empty(ObjectiveHelper.GetConnections(ObjectiveConnectionsType.moneyMaking, "A"));
		}
	}
}
