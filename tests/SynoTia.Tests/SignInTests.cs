/*
 * Checks signing in and out of the invoice form: a right password opens it with its lists filled,
 * a wrong one shows exactly one message and disposes the form, and the exit button disposes it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace SynoTia.Tests
{
    public class SignInTests
    {
        [Fact]
        public void RightPasswordOpensTheFormWithItsLists()
        {
            using (FormDriver d = new FormDriver())
            {
                // The default driver signs in with the right password, so no message is shown.
                Assert.Empty(d.Messages);
                Assert.True(d.Form.Visible);
                Assert.Equal(1, d.Get<ComboBox>("comboBoxExRequester").SelectedIndex);
                Assert.Equal(1, d.Get<ComboBox>("comboBoxExRequesterBuy").SelectedIndex);
                Assert.Equal(3, d.Get<CheckedListBox>("checkedListBoxDynamicComments").CheckedItems.Count);
                Assert.Equal("شرکت نورویکس", d.Get<ComboBox>("comboBoxExSellerName").Text);
            }
        }

        [Fact]
        public void WrongPasswordShowsTheMessageAndClosesTheForm()
        {
            List<string> messages = new List<string>();
            // Open is called directly with user 1 and a wrong password so that the messages can be
            // collected into a list even though the form never stays open.
            FormSellFacture form = FormDriver.Open(1, "wrong", messages);
            Assert.Equal(new[] { "UserName or Password Is Incorrect" }, messages);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void ExitClosesTheForm()
        {
            using (FormDriver d = new FormDriver())
            {
                d.Click("buttonXExit_Click");
                Assert.True(d.Form.IsDisposed);
            }
        }
    }
}
