using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;

namespace SynoTia.Tests
{
    // Drives FormSellFacture as a user would: opens it signed in, clicks through its handlers,
    // and answers the message boxes they show (recording their texts).
    public class FormDriver : IDisposable
    {
        public static string Con { get { return Properties.Settings.Default.NorvivexCoConnectionString; } }
        public readonly FormSellFacture Form;
        public readonly List<string> Messages = new List<string>();
        public DialogResult Reply = DialogResult.OK;

        public FormDriver(bool buy = false)
        {
            Form = Open(1, "synotia", Messages);
            Form.CheckBuyFacture = buy;
            Form.Show();
            Pump();
        }

        // Creates the form as Main does, answering (and recording) any message box it shows.
        public static FormSellFacture Open(int user, string pass, List<string> messages)
        {
            FormSellFacture form = null;
            Answering(messages, () => DialogResult.OK, () => form = new FormSellFacture(Con, user, pass));
            return form;
        }

        public T Get<T>(string field)
        {
            return (T)typeof(FormSellFacture).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public void Set(string field, object value)
        {
            typeof(FormSellFacture).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(Form, value);
        }

        // Calls a handler or method of the form, answering the message boxes it shows with Reply.
        public object Call(string method, params object[] args)
        {
            object result = null;
            Answering(Messages, () => Reply, () =>
            {
                try
                {
                    result = typeof(FormSellFacture).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            });
            Pump();
            return result;
        }

        public void Click(string handler)
        {
            Call(handler, null, EventArgs.Empty);
        }

        public void Type(string textBox, string text)
        {
            Get<TextBox>(textBox).Text = text;
            Pump();
        }

        public static void Pump()
        {
            for (int i = 0; i < 5; i++)
                Application.DoEvents();
        }

        // Runs action while a timer closes every modal window that opens (message boxes) with the
        // given reply, after recording its text.
        static void Answering(List<string> messages, Func<DialogResult> reply, Action action)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in new List<Form>(Application.OpenForms.Cast()))
                {
                    if (!open.Modal || !open.GetType().Name.Contains("MessageBox"))
                        continue;
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    messages.Add(text != null ? (string)text.GetValue(open) : open.Text);
                    open.DialogResult = reply();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        public static object Scalar(string sql)
        {
            using (SqlConnection connection = new SqlConnection(Con))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                // The product dialog lives as long as the form; it goes with it here.
                Get<Form>("myFormInput").Dispose();
                Form.Close();
                Form.Dispose();
            }
            Pump();
        }
    }

    static class FormCollectionExtensions
    {
        public static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form f in forms)
                yield return f;
        }
    }
}
