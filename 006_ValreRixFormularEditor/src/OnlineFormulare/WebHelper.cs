/*
 * Sends GET and PUT calls to "/api/" plus an app name under a base URI, while a modal wait dialog
 * blocks the UI until the response arrives. The request is started from a delegate's BeginInvoke,
 * and its response callback hands its work back to the application dispatcher. There, the dialog
 * is closed and the UTF-8 body goes to the success callback. A WebException instead shows a German
 * error box and then calls the optional error callback. Callers must be on the UI thread, since
 * the dialog is shown there and closed through Application.Current.Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using DevExpress.Xpf.Core;
using RenriNex.WebHelper;
using Newtonsoft.Json;

namespace ValreRix.FormularEditor {
	public static class WebHelper {
		
		/// <summary>
		/// Returns only after ShowDialog ends, which happens once the response has been handled on
		/// the dispatcher.
		/// </summary>
		public static  void Get(Uri uriBase, string app, Dictionary<string, string> args, Action<string> success, Action<Exception> error = null) {
			Uri uri = uriBase.FormatPathQueryString("/api/" + app, args);
			var req = WebRequestFactory.CreateWebRequest(uri);
			req.Method = "GET";

			WaitDialog waitForm = new WaitDialog() { Owner = Application.Current.MainWindow };
			// Runs off the calling thread, so ShowDialog below can start pumping messages while
			// the request is pending.
			var action = new Action(() => req.BeginGetResponse(ar => {
				Application.Current.Dispatcher.BeginInvoke(new Action(() => {
					// Queued as a separate dispatcher operation, after the one now running, rather
					// than closing the dialog directly.
					Application.Current.Dispatcher.BeginInvoke(new Action(() => waitForm.Close()));

					try {
						using (var resp = (HttpWebResponse)req.EndGetResponse(ar))
						using (var stream = resp.GetResponseStream())
						using (var streamReader = new StreamReader(stream, Encoding.UTF8, true)) {
							success(streamReader.ReadToEnd());
						}
					}
					catch (WebException ex) {
						// A 401 status gets a fixed session-expired text instead of the server's
						// body.
						if (ex.Status == WebExceptionStatus.ProtocolError && (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized) {
							DXMessageBox.Show(Application.Current.MainWindow, "Die Sitzung ist abgelaufen. Bitte starten Sie den Formulareditor erneut.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
						}
						else if (ex.Response is HttpWebResponse resp) {
							// Other HTTP errors append the response body to the exception message.
							using (var stream = resp.GetResponseStream())
							using (var streamReader = new StreamReader(stream, Encoding.UTF8, true)) {
								DXMessageBox.Show(Application.Current.MainWindow, ex.Message + "\n" + streamReader.ReadToEnd(), "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						else {
							DXMessageBox.Show(Application.Current.MainWindow, ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
						}
						// Runs only after the user has dismissed the message box, and only for
						// WebException; other exceptions are not caught here.
						error?.Invoke(ex);
					}
				}));
			}, null));
			action.BeginInvoke((result) => action.EndInvoke(result), null);
			// Modal call: it blocks here until the queued Close runs.
			waitForm.ShowDialog();
		}
		
		public static  void Put(Uri uriBase, string app, Dictionary<string, string> args, string body, Action<string> success, Action<Exception> error = null) {
			Uri uri = uriBase.FormatPathQueryString("/api/" + app, args);
			var req = WebRequestFactory.CreateWebRequest(uri);
			req.Method = "PUT";

			WaitDialog waitForm = new WaitDialog() { Owner = Application.Current.MainWindow };
			// The body is written synchronously, before any dialog appears, as UTF-8 without a
			// byte order mark.
			using(var stream = req.GetRequestStream())
			using (var sw = new StreamWriter(stream, new UTF8Encoding(false))) {
				sw.Write(body);
			}
			
			var action = new Action(() => req.BeginGetResponse(ar => {
				Application.Current.Dispatcher.BeginInvoke(new Action(() => {
					Application.Current.Dispatcher.BeginInvoke(new Action(() => waitForm.Close()));

					try {
						using (var resp = (HttpWebResponse)req.EndGetResponse(ar))
						using (var stream = resp.GetResponseStream())
						using (var streamReader = new StreamReader(stream, Encoding.UTF8, true)) {
							success(streamReader.ReadToEnd());
						}
					}
					catch (WebException ex) {
						if (ex.Status == WebExceptionStatus.ProtocolError && (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized) {
							DXMessageBox.Show(Application.Current.MainWindow, "Die Sitzung ist abgelaufen. Bitte starten Sie den Formulareditor erneut.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
						}
						else if (ex.Response is HttpWebResponse resp) {
							using (var stream = resp.GetResponseStream())
							using (var streamReader = new StreamReader(stream, Encoding.UTF8, true)) {
								DXMessageBox.Show(Application.Current.MainWindow, ex.Message + "\n" + streamReader.ReadToEnd(), "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						else {
							DXMessageBox.Show(Application.Current.MainWindow, ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
						}
						error?.Invoke(ex);
					}
				}));
			}, null));
			action.BeginInvoke((result) => action.EndInvoke(result), null);
			waitForm.ShowDialog();
		}
	}
}
