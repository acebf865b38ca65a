/*
 * Tests OrdersViewModel against the orders API process started by the shared StubServer fixture.
 * Each test calls Loaded and then polls with WaitFor, since orders arrive after Loaded returns.
 * One test checks that a changed status is sent back with the rest of the order, while reading
 * sends nothing. Another checks that refreshing resumes after the API was unreachable. The last
 * checks that the export writes a file only when the folder dialog, answered by
 * AnswerFolderDialog, is accepted.
 */
using Diplom.Models;
using Diplom.ViewModels;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Diplom.Tests
{
    /// <summary>
    /// xUnit shares one StubServer among these tests, so a test that stops it must start it again
    /// before it ends.
    /// </summary>
    public class OrdersViewModelTests : IClassFixture<StubServer>
    {
        private readonly StubServer _server;

        public OrdersViewModelTests(StubServer server) => _server = server;

        [Fact]
        public void LoadedRefreshesOrdersAndAChangedStatusIsKeptWithTheRestOfTheOrder()
        {
            var viewModel = new OrdersViewModel();
            viewModel.Loaded();
            var order = WaitFor(() => viewModel.Orders.FirstOrDefault(o => o.ID == 1));
            Assert.Equal("Петров Иван ", order.FIO);
            Assert.Equal("Чайник", order.OrderContents.Single().ProductName);

            // Setting only Status is expected to send the whole order, which the second view model
            // then reads back.
            order.Status = Status.Ready;
            var reader = new OrdersViewModel();
            reader.Loaded();
            // A fresh view model reads from the API, so finding Ready here shows the change
            // reached it. Date, Total and the quantity must survive that round trip.
            var stored = WaitFor(() => reader.Orders.FirstOrDefault(o => o.ID == 1 && o.Status == Status.Ready));
            Assert.Equal(order.Date, stored.Date);
            Assert.Equal(150.50m, stored.Total);
            Assert.Equal(2, stored.OrderContents.Single().Quantity);
            // Reading the orders sends nothing back, so the next refresh reads the same and keeps the list shown.
            var shown = reader.Orders;
            // The wait gives the periodic refresh time to run before the collection instance is
            // compared.
            Thread.Sleep(6000);
            Assert.Same(shown, reader.Orders);
            var api = ConfigurationManager.AppSettings["ApiUrl"];
            // The change of status is the only order sent: orders that are made or read send none.
            var log = WaitFor(() => { lock (_server.Log) { var text = _server.Log.ToString(); return text.Contains($"PUT {api}Orders/1 ") ? text : null; } });
            // The trailing space in each pattern keeps Orders/1 from also matching Orders/10 and
            // the like.
            Assert.DoesNotContain($"PUT {api}Orders/0 ", log);
        }

        [Fact]
        public void LoadedGoesOnRefreshingAfterTheApiWasUnreachable()
        {
            // Stop kills the process and waits for it to exit, so the first reads after Loaded
            // fail.
            _server.Stop();
            var viewModel = new OrdersViewModel();
            viewModel.Loaded();
            Thread.Sleep(1000);
            _server.Start();
            WaitFor(() => viewModel.Orders.Count > 0 ? viewModel.Orders : null);
        }

        [Fact]
        public void ExcelExportWritesOneJsonLinePerOrderWithoutPicturesOnlyWhenTheFolderIsAccepted()
        {
            // Files are searched under this random root rather than under out itself, so a file
            // written beside the folder is still found.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var folder = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;
            var viewModel = new OrdersViewModel();
            viewModel.Loaded();
            var orders = WaitFor(() => viewModel.Orders.Count > 0 ? viewModel.Orders : null);

            AnswerFolderDialog(folder, accept: false);
            viewModel.ExcelExport.Execute(null);
            // Cancelling must leave no file anywhere under the root.
            Assert.Empty(Directory.GetFiles(root, "*", SearchOption.AllDirectories));

            AnswerFolderDialog(folder, accept: true);
            viewModel.ExcelExport.Execute(null);
            // The program writes "{folder}\{name}": on Windows into the folder; here the '\' is part of the name.
            var file = Directory.GetFiles(root, "*", SearchOption.AllDirectories).Single();
            // The name is two digits, two digits, four digits, a space, then the time as digits
            // joined by underscores.
            Assert.Matches(@"out\\\d\d-\d\d-\d{4} \d\d_\d\d_\d\d\.csv$", file);
            var lines = File.ReadAllLines(file).Select(JObject.Parse).ToList();
            // There is one JSON object per line, in the same order as the view model's orders.
            Assert.Equal(orders.Select(o => o.ID), lines.Select(l => (int)l["ID"]));
            // The Image of every product in every order's contents must be written as JSON null.
            Assert.All(lines.SelectMany(l => l["OrderContents"]), content => Assert.Equal(JTokenType.Null, content["Product"]["Image"].Type));
        }

        private static void AnswerFolderDialog(string folder, bool accept)
        {
            // A Windows Forms timer ticks through the thread's message loop. Started before
            // Execute, it fires while the modal folder dialog pumps messages.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // Ticks repeat until a form is open. The timer then stops, so the dialog is
                // answered once.
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault();
                if (form == null) return;
                timer.Stop();
                var tree = form.Controls.OfType<TreeView>().Single();
                var node = tree.Nodes[0];
                node.Expand();
                // The child tagged "/" is the file-system root. A folder /a/b/out is then reached
                // by matching node texts a, b and out in turn.
                node = node.Nodes.Cast<TreeNode>().First(n => (string)n.Tag == "/");
                foreach (var part in folder.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    node.Expand();
                    node = node.Nodes.Cast<TreeNode>().First(n => n.Text == part);
                }
                tree.SelectedNode = node;
                ((Button)(accept ? form.AcceptButton : form.CancelButton)).PerformClick();
            };
            timer.Start();
        }

        private static T WaitFor<T>(Func<T> find) where T : class
        {
            // This gives up to 300 tries 100 ms apart, about 30 seconds, before timing out.
            for (var i = 0; i < 300; i++)
            {
                var found = find();
                if (found != null) return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }
    }
}
