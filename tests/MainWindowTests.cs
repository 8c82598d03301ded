/*
 * Checks that a new host opens the orders, backtest, alert and user-data documents in that order,
 * and that GetOrdersView returns the first.
 */
using System.Linq;
using Xunit;

public class MainWindowTests
{
    [Fact]
    public void MainWindowHoldsTheFourDocuments()
    {
        Ui.Run(() =>
        {
            using (HostContext host = Ui.NewHost())
            {
                Nevron.UI.WinForm.Controls.NUIDocument[] documents = host.DockManager.DocumentManager.Documents;
                Assert.Equal(4, documents.Length);
                Assert.IsType<OrdersView>(documents[0].Client);
                Assert.IsType<JulianDateConverter>(documents[1].Client);
                Assert.IsType<AlertSetupControl>(documents[2].Client);
                Assert.IsType<UserDataListControl>(documents[3].Client);
                Assert.Same(documents[0].Client, host.GetOrdersView());
            }
        });
    }
}
