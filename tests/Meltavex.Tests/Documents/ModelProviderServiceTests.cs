/*
 * Checks the reference counting of ModelProviderService. Registering a second model under an equal
 * key returns a token for the model already held, and that shared model is disposed exactly once,
 * when the last token is released.
 */
using System;
using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Pacs.Documents.Services;
using Xunit;

namespace Meltavex.Tests.Documents
{
    public class ModelProviderServiceTests
    {
        sealed class Shared : IDisposable
        {
            /// <summary>
            /// Counts Dispose calls, so the test can tell "not yet disposed" (0) from "disposed
            /// exactly once" (1).
            /// </summary>
            public int Disposed;
            public void Dispose() { Disposed++; }
        }

        sealed class Key : ModelProviderKey
        {
            readonly string _uid;
            public Key(string uid) { _uid = uid; }
            /// <summary>
            /// Equality compares uids, not references, so two separate Key instances built from
            /// "1.2.3" find the same entry. GetHashCode uses the same uid so hashed lookups agree
            /// with Equals.
            /// </summary>
            public override bool Equals(ModelProviderKey obj) { return obj is Key k && k._uid == _uid; }
            public override int GetHashCode() { return _uid.GetHashCode(); }
        }

        [Fact]
        public void ModelIsSharedByKeyAndDisposedWhenItsLastTokenIsReleased()
        {
            var service = new ModelProviderService<Shared>();
            var key = new Key("1.2.3");
            var model = new Shared();

            IModelToken<Shared> first = service.RegisterModel(key, model);
            // The new Shared passed here is not what the token returns: the asserts below expect
            // both tokens to hold the first model.
            IModelToken<Shared> second = service.RegisterModel(new Key("1.2.3"), new Shared());

            Assert.Same(model, first.Model);
            Assert.Same(model, second.Model);

            first.Dispose();
            Assert.Equal(0, model.Disposed);

            second.Dispose();
            Assert.Equal(1, model.Disposed);
            // After the last release, the key no longer resolves and the released token no longer
            // exposes a model.
            Assert.Null(service.GetModel(key));
            Assert.Null(second.Model);
        }
    }
}
