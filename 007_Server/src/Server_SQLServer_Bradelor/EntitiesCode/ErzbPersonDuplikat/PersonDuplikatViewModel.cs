/*
 * Shows one group of duplicate ErzbPerson records side by side and merges them into a new record.
 * Each Field holds one FieldContent per person, in the group's order, and reports a conflict when
 * its remaining non-null values differ; the user resolves conflicts by ignoring single values.
 * Merging is refused while any field conflicts; otherwise a new person is created, every field
 * writes its merged value, the originals are deleted, the context is saved and the workflow
 * advances. Skip and close hand control straight back to the workflow.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	public class ErzbPersonDuplikatViewModel : ViewViewModel
	{
		private readonly ErzbPersonDuplikatWorkflow workflow;
		private readonly IEnumerable<ErzbPerson> erzbPersonen;
		private readonly Field[] fields;
		private readonly IItemType itemType;
		private readonly ICommand commandClose;
		private readonly ICommand commandZusammenführen;
		private readonly ICommand commandÜberspringen;

		public ErzbPersonDuplikatViewModel(ErzbPersonDuplikatWorkflow workflow, IEnumerable<ErzbPerson> erzbPersonen)
			: base(workflow)
		{
			this.workflow = workflow;
			this.erzbPersonen = erzbPersonen;

			// The same context later creates the merged person and saves inside the merge command.
			BasisItemContext context = Resolve<BasisItemContext>();
			itemType = context.GetItemType(typeof(ErzbPerson));

			// Fields that are null for every person are dropped, so a group where no one has a
			// mobile number shows no such row; KinderField returns string.Join output, which is
			// never null, so it always stays.
			fields = new Field[]
			{
				new KinderField(erzbPersonen),
				new SimpleField(erzbPersonen,itemType, "Geschlecht"),
				new SimpleField(erzbPersonen,itemType, "Adresse_TelefonPrivat"),
				new SimpleField(erzbPersonen,itemType, "Adresse_TelefonGeschaeftlich"),
				new SimpleField(erzbPersonen,itemType, "Adresse_Mobiltelefon"),
				new SimpleField(erzbPersonen,itemType, "Adresse_EMail"),
				new SimpleField(erzbPersonen,itemType, "Adresse_Strasse"),
				new SimpleField(erzbPersonen,itemType, "Adresse_PLZ"),
				new SimpleField(erzbPersonen,itemType, "Adresse_Ort"),
				new SimpleField(erzbPersonen,itemType, "Adresse_Ortsteil"),
				new SimpleField(erzbPersonen,itemType, "Adresse_Land_Bundesland"),
				new ConcatField(erzbPersonen,itemType, "Notizen"),
			}
			.Where(field => erzbPersonen.Any(e => field.GetValue(e) != null))
			.ToArray();

			commandClose = new RelayCommand(p =>
			{
				workflow.Close();
			});

			commandZusammenführen = new RelayCommand(p =>
			{
				// Only SimpleField can report a conflict; KinderField and ConcatField always
				// return false.
				if (fields.All(f => !f.HasConflict))
				{
					ErzbPerson mergedPerson = context.Create<ErzbPerson>();
					// Name and Vorname come from the first person; groups built by GroupByDuplikat
					// share both values.
					mergedPerson.Name = this.erzbPersonen.First().Name;
					mergedPerson.Vorname = this.erzbPersonen.First().Vorname;

					// Field merges run before the deletions, so KinderField has already moved
					// every Schüler link onto mergedPerson when the originals are deleted.
					foreach (Field field in fields)
					{
						field.Merge(mergedPerson);
					}

					foreach (ErzbPerson erzbPerson in this.erzbPersonen)
					{
						erzbPerson.Delete();
					}

					// One save writes the new person, the moved links and the deletions together.
					context.Save(IsolationLevel.ReadCommitted);

					workflow.Next();
				}
				else
				{
					Resolve<IDialogService>().ShowMessageBox("Vor dem Zusammenführen müssen alle Konflikte aufgelöst werden.");
				}
			});

			commandÜberspringen = new RelayCommand(p =>
			{
				workflow.Next();
			});
		}

		public IEnumerable<int> Headers
		{
			get
			{
				// One column header per person, numbered from 1 to the group size.
				return Enumerable.Range(1, this.erzbPersonen.Count());
			}
		}

		public ICommand CommandClose { get { return commandClose; } }
		[Remote(Fetch=true)]
		public ICommand CommandZusammenführen { get { return commandZusammenführen; } }
		[Remote(Fetch = true)]
		public ICommand CommandÜberspringen { get { return commandÜberspringen; } }

		public string Name
		{
			get
			{
				return this.erzbPersonen.First().Name;
			}
		}

		public string Vorname
		{
			get
			{
				return this.erzbPersonen.First().Vorname;
			}
		}

		public Field[] Fields
		{
			get
			{
				return fields;
			}
		}

		public abstract class Field : INotifyPropertyChanged
		{
			private readonly IEnumerable<ErzbPerson> erzbPersonen;
			private readonly IEnumerable<FieldContent> contents;

			[Remote]
			public abstract string DisplayName { get; }

			public abstract string GetValue(ErzbPerson erzbPerson);
			public abstract void Merge(ErzbPerson mergedPerson);

			public Field(IEnumerable<ErzbPerson> erzbPersonen)
			{
				this.erzbPersonen = erzbPersonen;
				// ToArray fixes the FieldContent instances so that their ignore state survives
				// repeated reads; they keep the order of erzbPersonen, which SimpleField.Merge
				// relies on when zipping the two.
				this.contents = erzbPersonen.Select(e => new FieldContent(this, e)).ToArray();
			}

			[Remote]
			public IEnumerable<FieldContent> Contents { get { return this.contents; } }

			[Remote]
			public virtual bool HasConflict
			{
				get
				{
					// Counts distinct non-null values after ignores: "A", null, "A" gives one
					// group and no conflict, while "A", "B" gives two; ignoring "B" brings it back
					// to one.
					return this.Contents.Select(c => c.Value).Where(val => val != null).GroupBy(val => val).Count() > 1;
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Called by FieldContent after an ignore, so that listeners re-read HasConflict.
			/// </summary>
			public void RaiseHasConflictChanged()
			{
				PropertyChanged.Raise(this, () => HasConflict);
			}
		}

		public class KinderField : Field
		{
			private readonly IEnumerable<ErzbPerson> erzbPersonen;

			public KinderField(IEnumerable<ErzbPerson> erzbPersonen)
				: base(erzbPersonen)
			{
				this.erzbPersonen = erzbPersonen;
			}

			public override string DisplayName
			{
				get
				{
					return "Schüler/-in";
				}
			}

			public override bool HasConflict
			{
				get
				{
					return false;
				}
			}

			public override string GetValue(ErzbPerson erzbPerson)
			{
				// Vollname of every linked Schüler, one per line; Union lists a Schüler who holds
				// several roles only once.
				return string.Join("\n", erzbPerson.SchülersAlsMutter.Union(erzbPerson.SchülersAlsVater).Union(erzbPerson.SchülersAlsSonstige).Select(k => k.Vollname));
			}

			/// <summary>
			/// Each role collection is copied with ToArray before the loop, because Remove changes
			/// it while it is iterated. The link is updated on the Schüler and in both collections.
			/// </summary>
			public override void Merge(ErzbPerson mergedPerson)
			{
				foreach (ErzbPerson erzbPerson in this.erzbPersonen)
				{
					foreach (Schüler schüler in erzbPerson.SchülersAlsMutter.ToArray())
					{
						schüler.Mutter = mergedPerson;
						erzbPerson.SchülersAlsMutter.Remove(schüler);
						mergedPerson.SchülersAlsMutter.Add(schüler);
					}

					foreach (Schüler schüler in erzbPerson.SchülersAlsVater.ToArray())
					{
						schüler.Vater = mergedPerson;
						erzbPerson.SchülersAlsVater.Remove(schüler);
						mergedPerson.SchülersAlsVater.Add(schüler);
					}

					foreach (Schüler schüler in erzbPerson.SchülersAlsSonstige.ToArray())
					{
						schüler.Sonstige = mergedPerson;
						erzbPerson.SchülersAlsSonstige.Remove(schüler);
						mergedPerson.SchülersAlsSonstige.Add(schüler);
					}
				}
			}
		}

		public class SimpleField : Field
		{
			private readonly IEnumerable<ErzbPerson> erzbPersonen;
			private readonly IItemMember member;

			public SimpleField(IEnumerable<ErzbPerson> erzbPersonen, IItemType itemType, string propName)
				: base(erzbPersonen)
			{
				this.erzbPersonen = erzbPersonen;
				this.member = itemType.FindMember(propName);
			}

			public override string DisplayName
			{
				get
				{
					return this.member.DisplayName;
				}
			}

			public override string GetValue(ErzbPerson erzbPerson)
			{
				var value = member.PropertyDescriptor.GetValue(erzbPerson);
				return value == null ? null : value.ToString();
			}

			public override void Merge(ErzbPerson mergedPerson)
			{
				// Takes the first non-null, non-ignored value in group order; if every value is
				// null or ignored, null is written.
				var value = this.erzbPersonen.Zip(this.Contents, (e, c) => c.IsIgnored ? null : member.PropertyDescriptor.GetValue(e)).FirstOrDefault(val => val != null);
				member.PropertyDescriptor.SetValue(mergedPerson, value);
			}
		}

		public class ConcatField : Field
		{
			private readonly IItemMember member;

			public ConcatField(IEnumerable<ErzbPerson> erzbPersonen, IItemType itemType, string propName)
				: base(erzbPersonen)
			{
				this.member = itemType.FindMember(propName);
			}

			public override string DisplayName
			{
				get
				{
					return this.member.DisplayName;
				}
			}

			public override bool HasConflict
			{
				get
				{
					return false;
				}
			}

			public override string GetValue(ErzbPerson erzbPerson)
			{
				var value = member.PropertyDescriptor.GetValue(erzbPerson);
				return value == null ? null : value.ToString();
			}

			public override void Merge(ErzbPerson mergedPerson)
			{
				// Ignored contents yield null and are dropped. Two or more remaining values are
				// joined under a heading stamped with the current time in short date-time format,
				// a single value is copied as it is, and none writes null.
				var values = this.Contents.Select(c => c.Value).Where(v => v != null).Cast<string>().ToArray();

				var value = values.Length > 1
					? string.Format("Zusammengeführt: {0}\n{1}", DateTime.Now.ToString("g"), string.Join("\n", values))
					: values.FirstOrDefault();

				member.PropertyDescriptor.SetValue(mergedPerson, value);
			}
		}

		public class FieldContent : INotifyPropertyChanged
		{
			private readonly Field field;
			private readonly ErzbPerson erzbPerson;
			private readonly ICommand commandIgnore;
			private bool isIgnored;

			public FieldContent(Field field, ErzbPerson erzbPerson)
			{
				this.field = field;
				this.erzbPerson = erzbPerson;

				commandIgnore = new RelayCommand(p =>
				{
					// Ignoring is one-way; nothing here resets isIgnored. Value is refreshed
					// first, then the field re-announces HasConflict.
					this.isIgnored = true;
					PropertyChanged.Raise(this, () => Value);
					field.RaiseHasConflictChanged();
				});

				// When the field re-announces HasConflict, the ignore button's visibility is
				// refreshed as well.
				field.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName.EqualsPropertyName(() => field.HasConflict))
					{
						PropertyChanged.Raise(this, () => VisibilityCommandIgnore);
					}
				};
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public bool IsIgnored
			{
				get
				{
					return isIgnored;
				}
			}

			[Remote]
			public object Value
			{
				get
				{
					return this.isIgnored ? null : this.field.GetValue(erzbPerson);
				}
			}

			[Remote]
			public ICommand CommandIgnore
			{
				get
				{
					return commandIgnore;
				}
			}

			[Remote]
			public bool VisibilityCommandIgnore
			{
				get
				{
					// The ignore button is offered only while the field still has a conflict.
					return this.field.HasConflict;
				}
			}
		}
	}
}
