/*
 * Covers base behaviour of the component model types. PacsCommand raises PropertyChanged only on a
 * real change. PacsComponent disposes once, leaves its container and raises Disposed. Equal
 * PersonName values hash alike. CommandViewModel forwards CanExecuteChanged until it is disposed.
 * A listener's exception reaches the code that raised the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents.Models;
using Xunit;

namespace Meltavex.Tests.ComponentModel
{
    public class ModelTests
    {
        [Fact]
        public void PropertyChangeIsNotifiedOnlyWhenTheValueChanges()
        {
            var command = new PacsCommand(_ => { });
            var changed = new List<string>();
            // The sender is checked inside the handler, so every notification must come from the
            // command itself.
            command.PropertyChanged += (s, e) => { Assert.Same(command, s); changed.Add(e.PropertyName); };

            command.Name = "Go";
            // Assigning the same value again raises nothing, so "Name" appears only once.
            command.Name = "Go";
            command.Active = true;

            Assert.Equal(new[] { "Name", "Active" }, changed);
        }

        [Fact]
        public void DisposeRunsOnceRemovesTheComponentFromItsContainerAndRaisesDisposed()
        {
            var container = new Container();
            var component = new PacsComponent();
            container.Add(component);
            int disposed = 0;
            ((IComponent)component).Disposed += (s, e) => disposed++;

            component.Dispose();
            // The second Dispose must have no effect; the count below stays 1.
            component.Dispose();

            Assert.Empty(container.Components);
            Assert.Equal(1, disposed);
            Assert.True(component.IsDisposed);
        }

        [Fact]
        public void EqualModelsHashAlikeThroughGenerateHashCode()
        {
            var a = new PersonName("Ann", "Lee");
            var b = new PersonName("Ann", "Lee");

            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            // A HashSet lookup needs both Equals and matching hash codes, so finding b in a set
            // holding a proves both.
            Assert.Contains(b, new HashSet<PersonName> { a });
        }

        [Fact]
        public void CommandViewModelPassesOnTheWrappedCommandsCanExecuteChanged()
        {
            // canExecute always returns false. The view model should report the same.
            var command = new DelegateCommand(_ => { }, _ => false);
            var viewModel = new CommandViewModel(command) { Name = "Go" };
            object sender = null;
            viewModel.CanExecuteChanged += (s, e) => sender = s;

            command.RaiseCanExecuteChanged();

            // The wrapped command's event reaches view model subscribers with the view model, not
            // the command, as sender.
            Assert.Same(viewModel, sender);
            Assert.False(viewModel.CanExecute());

            viewModel.Dispose();
            sender = null;
            // After Dispose, the view model has stopped forwarding, so sender stays null.
            command.RaiseCanExecuteChanged();
            Assert.Null(sender);
        }

        [Fact]
        public void AnExceptionFromAListenerReachesTheRaiserUnwrapped()
        {
            var command = new DelegateCommand();
            command.CanExecuteChanged += (s, e) => { throw new InvalidOperationException("listener"); };

            // The exact type and message show that the exception was not wrapped, for example in a
            // TargetInvocationException.
            var ex = Assert.Throws<InvalidOperationException>(() => command.RaiseCanExecuteChanged());
            Assert.Equal("listener", ex.Message);
        }
    }
}
