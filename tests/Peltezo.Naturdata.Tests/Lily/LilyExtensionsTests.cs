/*
 * Tests three helpers: ShortMessage, which keeps only the first line of an exception message;
 * ObjectCopier.DeepClone, which copies an object graph; and ProductVersion.
 */
using System;
using Lily.Extensions;
using Xunit;

namespace Peltezo.Naturdata.Tests.Lily
{
    public class LilyExtensionsTests
    {
        [Fact]
        public void ShortMessage_IsFirstLineOfMessage()
        {
            var exception = new Exception("first line" + Environment.NewLine + "second line");
            Assert.Equal("first line", exception.ShortMessage());
            // A message made only of whitespace gives an empty string.
            Assert.Equal(string.Empty, new Exception(" ").ShortMessage());
        }

        /// <summary>
        /// A serializable node with a child gives DeepClone a two-level graph to copy.
        /// </summary>
        [Serializable]
        private class Node
        {
            public string Name;
            public Node Child;
        }

        [Fact]
        public void DeepClone_CopiesTheWholeGraph()
        {
            var source = new Node { Name = "a", Child = new Node { Name = "b" } };
            var clone = ObjectCopier.DeepClone(source);
            Assert.NotSame(source.Child, clone.Child);
            Assert.Equal("b", clone.Child.Name);
            Assert.Null(ObjectCopier.DeepClone<Node>(null));
        }

        [Fact]
        public void ProductVersion_ReadsTheAssemblyFileVersion()
        {
            // Everything after '+' is dropped, so only the numeric part is compared.
            Assert.Equal("1.0.0", ProductVersion.Version.Split('+')[0]);
            Assert.Contains(" build " + ProductVersion.Version, ProductVersion.FullDescription);
        }
    }
}
