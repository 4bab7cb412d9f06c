/*
 * Acts as a debugger display proxy for an IBuffer, showing its unit, its traits and its items. The
 * items come from enumerating the buffer and converting the elements by the buffer's DataType.
 * Traits and items start collapsed.
 */
using System;
using System.Collections;
using System.Diagnostics;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal sealed class BufferDebugView
    {
        private readonly IBuffer _buffer;

        public BufferDebugView(IBuffer buffer)
        {
            _buffer = buffer;
        }

        public Unit Unit => _buffer.Unit;

        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        public TraitSet Traits => _buffer.Traits;

        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        public Array Items => NationalInstruments.Restricted.CollectionDebugView.GetItems(_buffer.AssertType<IEnumerable>(), _buffer.DataType);
    }
}
