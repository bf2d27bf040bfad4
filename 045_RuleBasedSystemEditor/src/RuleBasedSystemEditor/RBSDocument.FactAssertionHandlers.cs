/*
 * Keeps the document's event subscriptions in step with what its goal, fact and assertion
 * collections hold, and reports each change to the document. When a collection reports added
 * items, the document's action handlers are hooked to each item of the expected type, and when it
 * reports removed items the same handlers are unhooked. Goals also get their ConnectorsTo
 * collection hooked, so connector edits reach the document too. Each collection-changed handler
 * ends with SetChanged naming its collection, while the changing handlers call SetChanging with a
 * name marking the pending change as a removal or an addition.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Editors;
using Kernel.Tag;

namespace RuleBasedSystemEditor {
	public partial class RBSDocument : AbstractDocument, IReferencedObject {
		private void OnGoalsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Only Add and Remove touch subscriptions; other actions such as Replace or Reset skip
			// both branches yet still reach SetChanged.
			if (e.Action == NotifyCollectionChangedAction.Add) {
				foreach (object item in e.NewItems) {
					Properties.Goal goal = item as Properties.Goal;
					// Items of another type give null from the as-cast and are skipped without
					// error.
					if (goal != null) {
						goal.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
						goal.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
						// These two hooks make the document hear about edits to the goal's
						// ConnectorsTo collection, not just to the goal's own properties.
						goal.ConnectorsTo.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnGoalsChanging2));
						goal.ConnectorsTo.RegisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(OnConnectorsCollectionChanged));
					}
				}
			} else if (e.Action == NotifyCollectionChangedAction.Remove) {
				foreach (object item in e.OldItems) {
					Properties.Goal goal = item as Properties.Goal;
					if (goal != null) {
						// Unhooking mirrors the four registrations above, so a removed goal stops
						// sending events to the document.
						goal.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
						goal.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
						goal.ConnectorsTo.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnGoalsChanging2));
						goal.ConnectorsTo.UnregisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(OnConnectorsCollectionChanged));
					}
				}
			}
			// Runs for every action, after the subscriptions are updated.
			SetChanged("Goals");
		}

		private void OnFactsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (e.Action == NotifyCollectionChangedAction.Add) {
				foreach (object item in e.NewItems) {
					Properties.Fact fact = item as Properties.Fact;
					if (fact != null) {
						fact.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
						fact.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
					}
				}
			} else if (e.Action == NotifyCollectionChangedAction.Remove) {
				foreach (object item in e.OldItems) {
					Properties.Fact fact = item as Properties.Fact;
					if (fact != null) {
						fact.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
						fact.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
					}
				}
			}
			SetChanged("Facts");
		}

		private void OnFactsChanging(object sender, PropertyChangingEventArgs e) {
			// Only the Remove and RemoveAt names count as removal; any other property name is
			// reported as Facts_Add.
			if (e.PropertyName == "Remove" || e.PropertyName == "RemoveAt") {
				SetChanging("Facts_Remove");
			} else {
				SetChanging("Facts_Add");
			}
		}

		private void OnAssertionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (e.Action == NotifyCollectionChangedAction.Add) {
				foreach (object item in e.NewItems) {
					Properties.Assertion assertion = item as Properties.Assertion;
					if (assertion != null) {
						assertion.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
						assertion.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
					}
				}
			} else if (e.Action == NotifyCollectionChangedAction.Remove) {
				foreach (object item in e.OldItems) {
					Properties.Assertion assertion = item as Properties.Assertion;
					if (assertion != null) {
						assertion.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnActionPropertyChanged));
						assertion.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnActionPropertyChanging));
					}
				}
			}
			SetChanged("Assertions");
		}

		private void OnAssertionsChanging(object sender, PropertyChangingEventArgs e) {
			// Same split as for facts: anything not named Remove or RemoveAt is reported as
			// Assertions_Add.
			if (e.PropertyName == "Remove" || e.PropertyName == "RemoveAt") {
				SetChanging("Assertions_Remove");
			} else {
				SetChanging("Assertions_Add");
			}
		}
	}
}
