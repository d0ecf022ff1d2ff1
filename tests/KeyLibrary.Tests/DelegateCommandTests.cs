using System;
using System.ComponentModel;
using KeyLibrary;
using Xunit;

namespace KeyLibrary.Tests
{
	/// <summary>
	/// Tests of binding a view's command
	/// </summary>
	public class DelegateCommandTests
	{
		/// <summary>
		/// A view model that raises PropertyChanged on demand
		/// </summary>
		private class Context : INotifyPropertyChanged
		{
			public event PropertyChangedEventHandler PropertyChanged;

			public void Raise()
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
			}
		}

		[Fact]
		public void CommandRunsItsDelegateAndAsksItsPredicate()
		{
			object received = null;
			DelegateCommand always = new DelegateCommand(p => received = p);
			always.Execute("parameter");
			Assert.Equal("parameter", received);
			// With no predicate the command can always run, even for a null parameter.
			Assert.True(always.CanExecute(null));

			Context context = new Context();
			DelegateCommand guarded = new DelegateCommand(p => { }, p => "yes".Equals(p), context);
			Assert.True(guarded.CanExecute("yes"));
			Assert.False(guarded.CanExecute("no"));
			int changes = 0;
			// Every PropertyChanged of the context is passed on as one CanExecuteChanged, so two
			// raises give two events.
			guarded.CanExecuteChanged += (sender, args) => changes++;
			context.Raise();
			context.Raise();
			Assert.Equal(2, changes);
		}

		[Fact]
		public void CommandRefusesNullArguments()
		{
			Context context = new Context();
			Assert.Equal("executeDelegate", Assert.Throws<ArgumentNullException>(() => new DelegateCommand(null)).ParamName);
			// In the three-argument form, executeDelegate is still checked first.
			Assert.Equal("executeDelegate", Assert.Throws<ArgumentNullException>(() => new DelegateCommand(null, p => true, context)).ParamName);
			Assert.Equal("canExecuteDelegate", Assert.Throws<ArgumentNullException>(() => new DelegateCommand(p => { }, null, context)).ParamName);
			Assert.Equal("canExecuteContext", Assert.Throws<ArgumentNullException>(() => new DelegateCommand(p => { }, p => true, null)).ParamName);
		}
	}
}
