/*
 * Wraps one school record (Schule) for the administration screens and offers three commands:
 * request activation, delete the school, and replace it with the copy held in a chosen backup
 * file. Delete and restore both run through DoMaintenance and ask for confirmation. They then take
 * an automatic backup through IBackupService and change the database in a Serializable transaction
 * inside a BackgroundWorkerDialogModel. Only when that dialog returns true is the shared
 * ObservableCollection<Schule> updated, so the list on screen changes only after the stored data
 * has.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Windows;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration
{
	[ModelTypeAttribute(typeof(Schule))]
	public class MandantViewModel : ModelViewModel
	{
		private readonly Schule mandant;

		public MandantViewModel(ViewModel owner, Schule mandant)
			: base(owner, mandant, new ValueViewModelFactory())
		{
			this.mandant = mandant;
		}

		public Schule Mandant
		{
			get { return this.mandant; }
		}

		public string DBGuid
		{
			get { return this.mandant.Guid.ToStringSafe(); }
		}

		public ICommand CommandAktivierungAnfordern
		{
			get
			{
				return this.Store.GetCommand(
					() => this.CommandAktivierungAnfordern,
					() =>
					{
						try
						{
							// Only a WebException is caught and shown; any other exception from
							// sending the request leaves the command.
							NeuerMandantDialogModel.SendLizenzRequest(this.mandant);

							this.Resolve<IDialogService>().ShowMessageBox(
								"Die Aktivierungsanfrage wurde erfolgreich übermittelt.",
								"Bestätigung",
								MessageBoxButton.OK,
								MessageBoxImage.Asterisk);
						}
						catch (WebException ex)
						{
							this.Resolve<IDialogService>().ShowMessageBox(
								$"Die Aktivierungsanfrage konnte nicht übermittelt werden.\n{ ex.Message }",
								"Fehler",
								MessageBoxButton.OK,
								MessageBoxImage.Error);
						}
					});
			}
		}

		public ICommand CommandDelete
		{
			get
			{
				return this.Store.GetCommand(
					() => this.CommandDelete,
					() => this.DoMaintenance(
						() =>
						{
							// A dialog result of false or null skips the deletion entirely.
							if (this.Resolve<IDialogService>().ShowDialog(
								new BestätigungDialogModel(
									this,
									"Möchten Sie die Schule wirklich löschen? Dabei gehen alle eingegebenen Daten verloren " +
									"(Schüler, Lehrer usw.).")) == true)
							{
								// Any worker result other than true is reported as aborted by the
								// user, and the list is left unchanged.
								if (this.Resolve<IDialogService>().ShowDialog(new BackgroundWorkerDialogModel(
									this.Owner,
									"Mandant löschen",
									progressInfo =>
									{
										// Progress is split so that 0–5 covers the backup taken
										// before anything is deleted and 5–100 covers the deletion
										// itself.
										progressInfo.CreateSubProgress(0, 5, "Datensicherung");
										this.Resolve<IBackupService>().AutoBackupUnique();

										using (BasisItemContext txContext = this.Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext())
										{
											txContext.Save(
												tx =>
												{
													// The school is looked up again by Id inside the
													// transaction; First throws if no row with that Id
													// exists.
													tx.Query<Schule>()
														.First(schule => schule.Id == this.mandant.Id)
														.DeleteWithProgress(progressInfo.CreateSubProgress(5, 100, "Löschen"));
													progressInfo.SetDescription("Speichern");
												},
												IsolationLevel.Serializable);
										}
									}))
								 == true)
								{
									// Removes the very instance this view model wraps, which
									// happens only after the worker reported success.
									this.Resolve<ObservableCollection<Schule>>().Remove(this.mandant);
									this.Resolve<IDialogService>().ShowMessageBox(
										"Die Schule wurde gelöscht.",
										"Hinweis",
										MessageBoxButton.OK,
										MessageBoxImage.Asterisk);
								}
								else
								{
									this.Resolve<IDialogService>().ShowMessageBox(
										"Vom Benutzer abgebrochen.",
										"Hinweis",
										MessageBoxButton.OK,
										MessageBoxImage.Asterisk);
								}
							}
						}));
			}
		}

		public ICommand CommandRestore
		{
			get
			{
				return this.Store.GetCommand(
					() => this.CommandRestore,
					() => this.DoMaintenance(
						() =>
						{
							OpenFileDialogModel importModel = new OpenFileDialogModel(this);

							if (this.Resolve<IDialogService>().ShowDialog(importModel) == true)
							{
								try
								{
									// The chosen backup is restored into a new temporary file
									// database, so the school can be read from it without touching
									// the live data.
									IConnectionDescription connectionDescription =
										BasismodulFactory.CreateConnectionDescription(System.IO.Path.GetTempFileName());
									new BackupService(connectionDescription, null, null, null).Restore(importModel.Content.Path);
									importModel.Content.DeleteFile();

									using (BasisItemContext sourceContext = BasismodulFactory.CreateContext(connectionDescription))
									{
										// The source transaction is opened by hand and disposed in
										// the finally block because the worker reads from it
										// later, while the destination transaction is running.
										ItemContextTransaction<BasisItemContext> txSource = sourceContext.BeginTransaction(IsolationLevel.ReadCommitted);
										try
										{
											// The school is matched by Serial rather than Id; if
											// the backup holds no school with this Serial, the
											// else branch reports it.
											Schule schuleSrc = txSource.Query<Schule>()
												.FirstOrDefault(schule => schule.Serial == this.mandant.Serial);

											if (schuleSrc != null)
											{
												if (this.Resolve<IDialogService>().ShowDialog(
													new BestätigungDialogModel(
														this,
														"Möchten Sie die Schule wirklich ersetzen? Dabei gehen alle eingegebenen Daten verloren " +
														"(Schüler, Lehrer usw.).")) == true)
												{
													// Assigned inside the worker callback and read
													// afterwards to put the copy into the list.
													Schule schuleNew = null;

													if (this.Resolve<IDialogService>().ShowDialog(new BackgroundWorkerDialogModel(
														this.Owner,
														"Mandant wiederherstellen",
														progressInfo =>
														{
															progressInfo.CreateSubProgress(0, 5, "Datensicherung");
															this.Resolve<IBackupService>().AutoBackupUnique();

															using (BasisItemContext txDestContext = this.Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext())
															{
																txDestContext.Save(
																	txDest =>
																	{
																		// Users are fetched with the school and copied to an
																		// array before deleting, so the links can be
																		// reattached; a school with two users gives both of
																		// them the new copy in Mandanten.
																		Schule schuleDest = txDest.Query<Schule>().FetchMany(x => x.Users)
																			.First(schule => schule.Id == this.mandant.Id);
																		User[] users = schuleDest.Users.ToArray();

																		// Progress runs 5–20 for deleting the current data
																		// and 20–100 for copying from the backup.
																		schuleDest.DeleteWithProgress(progressInfo.CreateSubProgress(5, 20, "Löschen"));

																		schuleNew = schuleSrc.CopyTo(txSource, txDest, progressInfo.CreateSubProgress(20, 100, "Einlesen"));

																		foreach (User user in users)
																		{
																			user.Mandanten.Add(schuleNew);
																		}

																		progressInfo.SetDescription("Speichern");

																		// Cancellation is checked one last time before
																		// saving; after SetCanCancel(false) the user can no
																		// longer cancel.
																		if (progressInfo.IsCancelled)
																		{
																			throw new CancelException();
																		}

																		progressInfo.SetCanCancel(false);
																	},
																	IsolationLevel.Serializable);
															}
														}))
													 == true)
													{
														// The new school takes the old one's position, so a
														// school listed third stays third.
														ObservableCollection<Schule> schulen = this.Resolve<ObservableCollection<Schule>>();
														int index = schulen.IndexOf(this.mandant);

														schulen.Remove(this.mandant);
														schulen.Insert(index, schuleNew);

														this.Resolve<IDialogService>().ShowMessageBox(
															"Die Daten wurden erfolgreich wiederhergestellt.",
															"Hinweis",
															MessageBoxButton.OK,
															MessageBoxImage.Asterisk);
													}
													else
													{
														this.Resolve<IDialogService>().ShowMessageBox(
															"Vom Benutzer abgebrochen.",
															"Hinweis",
															MessageBoxButton.OK,
															MessageBoxImage.Asterisk);
													}
												}
											}
											else
											{
												this.Resolve<IDialogService>().ShowMessageBox(
													"Die angegebene Datensicherung enthält keine Daten für die ausgewählte Schule.",
													"Hinweis",
													MessageBoxButton.OK,
													MessageBoxImage.Asterisk);
											}
										}
										finally
										{
											if (txSource != null)
											{
												((IDisposable)txSource).Dispose();
											}
										}
									}
								}
								catch (System.IO.InvalidDataException ex)
								{
									// Only an InvalidDataException from restoring or reading the
									// backup is shown here; other exceptions propagate.
									this.Resolve<IDialogService>().ShowMessageBox(
										ex.Message,
										"Fehler",
										MessageBoxButton.OK,
										MessageBoxImage.Error);
								}
							}
						}));
			}
		}
	}
}
