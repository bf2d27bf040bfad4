using System;
using System.Collections.Generic;
using System.Linq;

namespace DorvaRex
{
    public class Memory
    {   
        /// <summary>
        /// Size do buffer de leitura e escrita
        /// </summary>
        private int blockSize;
        /// <summary>
        /// Tamanho dos buffers de leitura e escrita dos bits
        /// </summary>
        private int bitBlockSize;
        /// <summary>
        /// Endereço Inicial do buffer de comunicação
        /// </summary>
        private ushort bufferStart;
        /// <summary>
        /// Endereço Final do buffer de comunicação
        /// </summary>
        private ushort bufferEnd;
        /// <summary>
        /// Lista de itens corretos
        /// </summary>
        private List<DriverItem> items;
        /// <summary>
        /// Lista de itens com erro
        /// </summary>
        private List<DriverItem> errorItems;
        /// <summary>
        /// Lista de memórias
        /// </summary>
        private List<Memory> overMemories;
        /// <summary>
        /// Offset onde os dados começam a ser lidos
        /// </summary>
        private int addressOffset;
        /// <summary>
        /// endereco Inicial do buffer de comunicação atual
        /// </summary>
        private int readStart;
        /// <summary>
        /// Endereço Final do buffer de comunicação atual
        /// </summary>
        private int readEnd;
        /// <summary>
        /// Tamanho do buffer de comunicação atual
        /// </summary>
        private int readLength;
        /// <summary>
        /// Index do ultimos item lido
        /// </summary>
        private int lastIndex;
        /// <summary>
        /// Variável que indica se o ultimo item é maior do que o tamanho do buffer de leitura
        /// </summary>
        private bool lastItemOverflow;
        /// <summary>
        /// Calcula o a tamanho necessário do buffer para o ultimo item
        /// </summary>
        private int remainingLength;

        public Memory(int BlockSize,int offset)
        {   
            blockSize = BlockSize;
            // The bit block is 15 times the register block, so coil reads cover a much wider range
            // per packet than register reads.
            bitBlockSize = BlockSize * 15;
            addressOffset = offset;
            // Starts at the highest ushort, so the first accepted item always lowers bufferStart
            // to its own address.
            bufferStart = 65535;
            items = new List<DriverItem>();
            errorItems = new List<DriverItem>();
            overMemories = new List<Memory>();
        }

        public int Add(DriverItem item)
        {   
            string type = item.Type;
            int length = item.Length;
            // An unparsable address returns 0, and an address of 0 is also rejected, so both cases
            // end up at the check below.
            ushort address = (ushort)GetItemStartAddress(item);
            if( address < 1 )
            {
                // Status 3 marks an address below 1; the item is kept out of the buffer range.
                item.Status = 3;
                errorItems.Add(item);
                return -1;
            }
            
            if (address < bufferStart)
            {
                bufferStart = address;
            }

            bufferEnd = this.CalculateBufferEnd(type, address, length);
            items.Add(item);
            return 0;
        }

        private ushort CalculateBufferEnd(string type, int address, int length)
        {
            ushort end;
            // float and dword values take two registers for each element, so their length is
            // doubled when the end of the buffer is worked out.
            if (type.ToLower().Contains("float") || type.ToLower().Contains("dword"))
            {
                // The address already includes the offset, so only the length is added to it.
                end = (ushort)(address + length * 2);
            }
            else
            {
                end = (ushort)(address + length);
            }
            if( end > bufferEnd)
            {
                return end;
            }
            return bufferEnd;
        }

        /// <summary>
        /// Limpa a lista de itens Corretos
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Retorna o tipo de memória que está sendo usada
        /// </summary>
        /// <returns>String Contendo o tipo de memória (InputRegister, HoldingRegister, Coils, DiscreteInputs)</returns>
        public string GetMemoryType()
        {
            if( ItemsCount() > 0)
            {
                return items[0].Io;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Retorna o endereço inicial do buffer de comunicação
        /// </summary>
        public ushort GetBufferStart()
        {
            return bufferStart;
        }

        /// <summary>
        /// Retorna o tamanho do buffer de comunicação
        /// </summary>
        public ushort GetBufferLength()
        {
            int v;
            // An empty or single-point range is reported as length 1 and never as 0.
            int num = bufferEnd - bufferStart;
            if (num <= 0)
            {
                v = 1;
            }
            else
            {
                v = num;
            }
            return (ushort)v;
        }

        public int ItemsCount()
        {
            return Enumerable.Count(items);
        }
        public int GetItemStartAddress(DriverItem item)
        {
            string text = item.Address;
            if (text.Contains('.'))
            {
                text = text.Split(new char[]
                {
                    '.'
                })[0];
            }

            ushort num;
            if (ushort.TryParse(text, out num))
            {
                // The offset is added here, so every start address used by this class already
                // includes it.
                return num + addressOffset;
            }

            // An address that is not a number marks the item with status 4 and moves it to the
            // error list. Callers that enumerate items must not reach this path, since the Remove
            // would change the list while it is being enumerated.
            item.Status = 4;
            errorItems.Add(item);
            items.Remove(item);
            return 0;
        }

        public int GetBit(int index)
        {
            string type;
            string address;
            HandleItemData(index, out type, out address);

            // Only the exact lower-case type "bit" gets a bit index; every other type returns -1.
            if (type.Equals("bit"))
            {
                return HandleBitIndex(this.items[index], address);
            }
            else
            {
                return -1;
            }
        }
        private void HandleItemData(int index, out string type,out string address)
        {
            DriverItem si = this.items[index];
            type = si.Type.ToLower();
            address = si.Address.ToLower();
        }

        private int HandleBitIndex(DriverItem item, string address)
        {
            if (address.Contains("."))
            {
                int value;
                // For addresses like "40.3", the part after the dot is the bit number; if it does
                // not parse, the result is 0.
                int.TryParse(address.Split(new char[] { '.' })[1], out value);
                return value;
            }

            // A register item with no bit suffix maps to bit 0.
            if (item.Io.ToLower() == "inputregister")
            {
                return 0;
            }

            if (item.Io.ToLower() == "holdingregister")
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Retorna a lista de itens corretos
        /// </summary>
        public List<DriverItem> GetItems()
        {
            return this.items;
        }

        public Memory GetOverItems(int index)
        {
            return this.overMemories[index];
        }

        /// <summary>
        /// Retorna a lista de itens com erro
        /// </summary>
        public List<DriverItem> GetErrorItems()
        {
            return this.errorItems;
        }

        public int SetItemsValue(bool[] buffer)
        {
            List<DriverItem>.Enumerator enume = this.items.GetEnumerator();
            int result;
            try
            {
                while (enume.MoveNext())
                {
                    DriverItem current = enume.Current;
                    ushort Address = (ushort)this.GetItemStartAddress(current);
                    if (Address != 0)
                    {
                        // The position in the buffer is taken relative to bufferStart, so the
                        // buffer must have been read starting from that address.
                        int index = Address - this.GetBufferStart();
                        int length = current.Length;
                        bool[] array = new bool[length];
                        Array.Copy(buffer, index, array, 0, length);
                        current.Values = Converters.ConvertArrayToListObject(array);
                        current.Status = 0;
                    }
                }
                result = 0;
            }
            finally
            {
                enume.Dispose();
            }
            return result;
        }

        public int GetItemLenght(DriverItem item)
        {
            string text = item.Type.ToLower();
            int num = item.Length;

            // Unlike CalculateBufferEnd, this checks float by exact match, so type names that only
            // contain "float" are not doubled here.
            if (text.Equals("float") || text.Contains("dword"))
            {
                num *= 2;
            }
            return num;
        }

        public int SetItemsValue(ushort[] buffer, string byteSwap)
        {
            for (int num = 0; num < this.items.Count; num++)
            {
                DriverItem current = items[num];
                // Requires that every item has a parsable address; a 0 here would give a negative
                // index and Array.Copy would throw.
                int index = (ushort)GetItemStartAddress(current) - GetBufferStart();
                int length = GetItemLenght(current);
                ushort[] array = new ushort[length];
                Array.Copy(buffer, index, array, 0, length);
                // GetBit(num) relies on items still holding the same order and count as num.
                current.Values = Converters.ConvertArrayToListObject(array, Convert.ToInt32(current.Length), GetBit(num), current.Type, byteSwap);
                current.Status = 0;
            }
            return 0;
        }
        public void Sort()
        {
            items.Sort(new Comparison<DriverItem>(CompareByAddress));
        }
        /// <summary>
        /// Item addresses are one-based after the offset, so the protocol start address is one
        /// less. The first call before any ReadNext falls back to bufferStart.
        /// </summary>
        public int GetReadBufferStart()
        {
            if (readStart == 0)
            {
                readStart = this.GetBufferStart();
            }
            return readStart - 1;
        }

        public int GetReadBufferLength()
        {
            return readLength;
        }

        /// <summary>
        /// Steps through the sorted items one packet at a time and returns true while a chunk is
        /// ready; the chunk's start and length are then read through GetReadBufferStart and
        /// GetReadBufferLength. Sort must run first, because the merge below assumes ascending
        /// addresses.
        /// </summary>
        public bool ReadNext()
        {
            if (lastIndex >= this.ItemsCount())
            {
                return false;
            }

            // An item longer than one packet is split: the next call keeps reading from where the
            // previous chunk ended, with the length still left over.
            if (lastItemOverflow)
            {
                readLength = remainingLength;
                readStart = readEnd;
            }
            else
            {
                readStart = GetItemStartAddress(items[lastIndex]);
                readLength = GetItemLenght(items[lastIndex]);
            }

            while (true)
            {
                DriverItem Item = items[lastIndex];
                // Example with blockSize 100: an item of 250 registers gives chunks of 100, 100
                // and 50, with lastIndex held on the same item until the final chunk.
                if (readLength > GetPacketSize(Item))
                {
                    readEnd = readStart + GetPacketSize(Item);
                    remainingLength = readLength - GetPacketSize(Item);
                    readLength = GetPacketSize(Item);
                    lastItemOverflow = true;
                    return true;
                }

                readEnd = 0;
                remainingLength = 0;
                lastItemOverflow = false;
                lastIndex++;

                if (lastIndex >= ItemsCount())
                {
                    return true;
                }

                Item = items[lastIndex];
                // The next item is merged into the current read only when it starts within one
                // packet of readStart; otherwise the chunk closes here.
                if (GetItemStartAddress(Item) - readStart > GetPacketSize(Item))
                {
                    return true;
                }

                if (GetItemStartAddress(Item) < readStart)
                {
                    return true;
                }

                //Calcula o tamanho final do buffer de leitura
                readLength = Math.Max(readLength, GetItemStartAddress(Item) - readStart + GetItemLenght(Item));

                if (lastIndex >= ItemsCount())
                {
                    return true;
                }
            }
        }

        public int GetPacketSize(DriverItem item)
        {
            if (item.Io.ToLower() == "inputregister")
            {
                return this.blockSize;
            }
            if (item.Io.ToLower() == "holdingregister")
            {
                return this.blockSize;
            }
            return this.bitBlockSize;
        }

        private int CompareByAddress(DriverItem first, DriverItem second)
        {
            int num = GetItemStartAddress(first);
            return num.CompareTo(GetItemStartAddress(second));
        }
    }
}
