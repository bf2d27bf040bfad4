using NModbus;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorvaRex
{
    /// <summary>
    /// ClassName : Memory.cs
    ///
    /// This class descrive the memory layout in the driver.
    /// </summary>
    public class Memory
    {
        private int PacketSizeRead;
        private int PacketSizeWrite;

        /// <summary>
        /// Saves the lowest start address of the items to read, this is, the start of the read buffer.
        /// </summary>
        private ushort readStartAddressOffset;
        /// <summary>
        /// Saves the end of the section of the buffer to read from an instrument.
        /// </summary>
        private ushort readEndAddress;
        private List<DriverItem> itemsToRead;
        private List<DriverItem> itemsWithErrors_Read = new List<DriverItem>();
        private List<DriverItem> itemsToWrite;
        private List<DriverItem> itemsWithErrors_Write = new List<DriverItem>();
        /// <summary>
        /// Saves the start of the section of the buffer to write to an instrument.
        /// </summary>
        private ushort writeStartAddress;
        /// <summary>
        /// Saves the end of the section of the buffer to write to an instrument.
        /// </summary>
        private ushort writeEndAddress;
        private int rbStart;
        private int rbStart_aux;
        private int rbLenght_aux;
        private int itemsCounter;
        private bool blockFull;
        private int blockLeft;

        /// <summary>
        /// Constructor de la clase Memory.
        /// </summary>
        public Memory()
        {
            PacketSizeRead = 114;
            // Non-register reads get a 15 times larger packet. The default 114 gives 1710.
            PacketSizeWrite = PacketSizeRead * 15;
            // 65535 is the largest ushort, so the first valid address always becomes the read
            // start.
            readStartAddressOffset = 65535;
            itemsToRead = new List<DriverItem>();
            itemsWithErrors_Read = new List<DriverItem>();
            itemsToWrite = new List<DriverItem>();
            itemsWithErrors_Write = new List<DriverItem>();
        }


        public Memory(int BlockSize)
        {
            PacketSizeRead = BlockSize;
            // Same as the default constructor, with a caller-chosen register packet size.
            PacketSizeWrite = BlockSize * 15;
            readStartAddressOffset = 65535;
            itemsToRead = new List<DriverItem>();
            itemsWithErrors_Read = new List<DriverItem>();
            itemsToWrite = new List<DriverItem>();
            itemsWithErrors_Write = new List<DriverItem>();
        }

        /// <summary>
        /// Anadir un item a leer, aqui se evalua la informacion de una direccion y se asigna el final del buffer de lectura.
        /// </summary>
        /// <param name="item">El item a evaluar que se va leer</param>
        /// <returns>0 si no existio ningun error, -1 si la direccion no es valida</returns>
        public int AddRead(DriverItem item)
        {
            string Type;
            int Length;

            Type = item.Type;
            // GetItemStartAddress returns 0 for an address it cannot parse, so such items end up
            // in the Address < 1 branch below.
            ushort Address = (ushort)GetItemStartAddress(item);
            Length = item.Length;

            // Address 0 is rejected, since addresses are 1-based here.
            if (Address < 1)
            {
                item.Status = 3;
                itemsWithErrors_Read.Add(item);
                return -1;
            }

            if (Address < readStartAddressOffset)
            {
                readStartAddressOffset = Address;
            }

            // With an unsorted list this still keeps the largest end seen, because GetFinalIndex
            // never lowers it.
            readEndAddress = GetFinalIndex(Type, Address, Length);

            itemsToRead.Add(item);
            return 0;
        }


        /// <summary>
        /// Anadir un item a escribir, aqui se evalua la informacion de una direccion y se asigna el final del buffer de escritura.
        /// </summary>
        /// <param name="item">El item a evaluar que se va escribir</param>
        /// <param name="numberOfEmptyItems">Suma la cantidad de direcciones vacias entre el final del buffer de escritura y el item</param>
        /// <returns>0 si no existio ningun error, 6 si no encuentra su direccion</returns>
        public int AddWrite(DriverItem item, ref int numberOfEmptyItems)
        {
            ushort Address;
            // A write address must be a plain whole number from 1 to 65535. Bit suffixes such as
            // "10001.1" fail this parse.
            if (!ushort.TryParse(item.Address, out Address) || Address < 1)
            {
                item.Status = 6;
                itemsWithErrors_Write.Add(item);
                return 6;
            }

            // The write start and end are kept 0-based from here on, so address 1 becomes 0.
            Address--;

            // The first write item sets both ends of the write block.
            if (itemsToWrite.Count == 0)
            {
                writeStartAddress = Address;
                writeEndAddress = GetWriteEndAddress(writeStartAddress, item.Length, item.Type);
            }
            else if (writeEndAddress == Address)
            {
                writeEndAddress = GetWriteEndAddress(writeEndAddress, item.Length, item.Type);
            }
            else
            {
                // This counts the unused registers between the block end and this item. With an
                // end of 10 and an item at 13, three are added to numberOfEmptyItems.
                for (int i = writeEndAddress; i < Address; i++)
                {
                    numberOfEmptyItems++;
                }

                // After a gap, the block end moves past the item's registers.
                writeEndAddress = GetWriteEndAddress(Address, item.Length, item.Type);
            }

            itemsToWrite.Add(item);

            return 0;
        }

        /// <summary>
        /// Obtiene el inicio del buffer de escritura.
        /// </summary>
        /// <returns>Un ushort, donde es el inicio del buffer de escritura.</returns>
        public ushort GetStartWriteAddress()
        {
            return writeStartAddress;
        }

        /// <summary>
        /// Processes a start address considering a given length and a given type.
        /// </summary>
        /// <param name="start">Value of the start address of the Memory block to write</param>
        /// <param name="length">Number of data to be written in the block</param>
        /// <param name="type">Type of the data to be written in the block</param>
        /// <returns>Returns a calculated end address of the Memory block to write</returns>
        private ushort GetWriteEndAddress(ushort start, int length, string type)
        {
            int num;
            // Float and dword values take two 16-bit registers each, and every other type takes
            // one.
            if (type.ToLower().Contains("float"))
            {
                num = 2;
            }
            else if (type.ToLower().Contains("dword"))
            {
                num = 2;
            }
            else
            {
                num = 1;
            }

            // The cast wraps modulo 65536. A start of 65530 with 4 floats gives 2.
            return (ushort)(start + length * num);
        }


        /// <summary>
        /// For a given item type, returns an address that will be added to the starting address for that item.
        /// </summary>
        /// <param name="type">Type of the item</param>
        /// <param name="address">The item strating address</param>
        /// <param name="length">The item address point lenght</param>
        /// <returns>Returns an ushort index that should be considered the end of block address of the Memory to read</returns>
        public ushort GetFinalIndex(string type, int address, int length)
        {
            ushort num;
            if (type.ToLower().Contains("float"))
            {
                num = (ushort)(address + length * 2);
            }
            else if (type.ToLower().Contains("dword"))
            {
                num = (ushort)(address + length * 2);
            }
            else
            {
                num = (ushort)(address + length);
            }

            // The read end only grows. An item ending before the current end leaves it unchanged.
            if (num <= readEndAddress)
            {
                return readEndAddress;
            }

            return num;
        }

        /// <summary>
        /// Limpia la lista de items a los que va leer el Driver.
        /// </summary>
        public void Clear()
        {
            // Only the read list is emptied. The read start, read end, write state, error lists
            // and ReadNext counters are kept.
            itemsToRead.Clear();
        }

        /// <summary>
        /// Saca el tipo de un instrumento, ya sea si es Input o holding
        /// </summary>
        /// <returns>Retorna el tipo del item input o holding</returns>
        public string GetMemoryType()
        {
            // The Io of the first read item is returned, or else the first write item's, or ""
            // when both lists are empty.
            if (itemsToRead.Count > 0)
            {
                return itemsToRead[0].Io;
            }

            if (itemsToWrite.Count > 0)
            {
                return itemsToWrite[0].Io;
            }

            return "";
        }

        /// <summary>
        /// Obtiene el inicio del buffer de lectura.
        /// </summary>
        /// <returns>Un ushort, donde es el inicio del buffer de lectura.</returns>
        public ushort GetBufferStart()
        {
            return readStartAddressOffset;
        }

        /// <summary>
        /// Detecta si la distancia del buffer es menos que el valor 125, que es la cantidad donde los instrumentos pueden envíar o capturar.
        /// </summary>
        /// <returns>True si la distancia es menor al valor de 125, de lo contrario es falso</returns>
        public bool CheckNumberReadAddresses()
        {
            // The ushort subtraction wraps when the end is below the start, which gives a large
            // value and so false. Only equal ends give zero.
            ushort num = (ushort)(readEndAddress - readStartAddressOffset);
            if (num <= 0)
            {
                return false;
            }

            // Spans of 1 to 125 registers are accepted.
            return num <= 125;
        }

        /// <summary>
        /// Detecta si la distancia del buffer de escritura es menos que el valor 121, que
        /// es la cantidad donde los instrumentos pueden envíar o capturar.
        /// </summary>
        /// <returns>Si es True la distancia es menor al valor de 121, de lo cantario, es falso</returns>
        public bool CheckNumberWriteAddresses()
        {
            ushort num = (ushort)(writeEndAddress - writeStartAddress);
            if (num > 0)
            {
                // Spans of 1 to 121 registers are accepted.
                return num <= 121;
            }

            return false;
        }

        /// <summary>
        /// Captura la longitud del buffer de lectura.
        /// </summary>
        /// <returns>Un ushort de la cantidad del buffer</returns>
        public ushort GetBufferLength()
        {
            // This uses int subtraction, so it never wraps. An empty or inverted span reports a
            // length of 1.
            int num = readEndAddress - readStartAddressOffset;
            if (num <= 0)
            {
                return 1;
            }

            return (ushort)num;
        }

        /// <summary>
        /// Detecta si si existen algun item configurado y que esté listo lectura o escritura.
        /// </summary>
        /// <returns>True si existe algun item en las listas de lectura o escritura.</returns>
        public bool HasItemsConfigured()
        {
            if (itemsToRead.Count > 0)
            {
                return true;
            }

            return itemsToWrite.Count > 0;
        }


        public int ItemsReadCount()
        {
            return itemsToRead.Count();
        }

        /// <summary>
        /// Captura la direccion inicial del registro.
        /// </summary>
        /// <param name="item">Item donde captura el Address</param>
        /// <returns>Retorna el valor address en ushort o 0 si no encontro</returns>
        public int GetItemStartAddress(DriverItem item)
        {
            string address = item.Address;
            // For bit items such as "10001.1", only the register part "10001" is parsed.
            if (address.Contains('.'))
            {
                address = address.Split('.')[0];
            }

            // A parse failure moves the item from the read list to the read error list with status
            // 4 and returns 0.
            if (!ushort.TryParse(address, out var result))
            {
                item.Status = 4;
                itemsWithErrors_Read.Add(item);
                itemsToRead.Remove(item);
                return 0;
            }

            return result;
        }

        /// <summary>
        /// Obtiene con una bandera booleana para identificar si un item es o no es de tipo Bit. Ejemplo(10001.1).
        /// </summary>
        /// <param name="index">Es el index donde se localiza el item para la lectura</param>
        /// <returns>Retorna el numero de bit, o -1 si el item no es de tipo Bit.</returns>
        public int GetBit(int index)
        {
            DriverItem driverItem = itemsToRead[index];
            string text = driverItem.Type.ToLower();
            string text2 = driverItem.Address.ToLower();
            if (text.Equals("bit"))
            {
                // A missing or non-numeric bit suffix makes TryParse leave 0, so bit 0 is
                // returned.
                if (text2.Contains("."))
                {
                    int.TryParse(text2.Split('.')[1], out var result);
                    return result;
                }

                // A bit-typed register item with no suffix reads bit 0. Any other item returns -1,
                // meaning it is not a bit item.
                if (driverItem.Io.ToLower() == "inputregister" || driverItem.Io.ToLower() == "holdingregister")
                {
                    return 0;
                }
            }

            return -1;
        }

        /// <summary>
        /// Obtiene la lista de los items a leer.
        /// </summary>
        /// <returns>Un List de DriverItems de los items a leer.</returns>
        public List<DriverItem> GetItemsRead()
        {
            return itemsToRead;
        }

        /// <summary>
        /// Obtiene la lista de los items a escribir.
        /// </summary>
        /// <returns>Un List de DriverItems de los items a escribir.</returns>
        public List<DriverItem> GetItemsWrite()
        {
            return itemsToWrite;
        }

        /// <summary>
        /// Obtiene una lista de los items con error de lectura.
        /// </summary>
        /// <returns>Un List de DriverItems con errores de lectura.</returns>
        public List<DriverItem> GetErrorReadItems()
        {
            return itemsWithErrors_Read;
        }

        /// <summary>
        /// Obtiene una lista de los items con error de escritura.
        /// </summary>
        /// <returns>Un List de DriverItems con errores de escritura.</returns>
        public List<DriverItem> GetErrorWriteItems()
        {
            return itemsWithErrors_Write;
        }

        /// <summary>
        /// Obtiene la longitud de los items a leer.
        /// </summary>
        /// <param name="item">Item donde se lee la cantidad de caracteres a leer.</param>
        /// <returns>El tamaño de los caracteres, ya sea el tipo Float o Dword.</returns>
        public int GetItemLenght(DriverItem item)
        {
            string text = item.Type.ToLower();
            int num = item.Length;
            // Here "float" and "dword" only need to appear in the type.
            // Other types keep Length registers.
            if (text.Contains("float"))
            {
                num *= 2;
            }
            else if (text.Contains("dword"))
            {
                num *= 2;
            }

            return num;
        }

        /// <summary>
        /// Asigna los valores del buffer leido a los items de lectura.
        /// </summary>
        /// <param name="buffer">Buffer leido, desde el inicio del buffer de lectura.</param>
        /// <param name="byteSwap">El algoritmo de swap y conversión de caracteres a Byte.</param>
        /// <returns>Retorna 0 si termina todo exitosamente.</returns>
        public int SetItemsValue(ushort[] buffer, string byteSwap)
        {
            for (int i = 0; i < itemsToRead.Count; i++)
            {
                DriverItem driverItem = itemsToRead[i];
                int itemLength = GetItemLenght(driverItem);
                ushort[] array = new ushort[itemLength];
                // This is the offset of the item inside the read buffer, so the buffer must begin
                // at the lowest read address. An item at 105 with a buffer start of 100 is copied
                // from index 5.
                int start = GetItemStartAddress(driverItem) - GetBufferStart();
                Array.Copy(buffer, start, array, 0, itemLength);
                // GetBit takes the loop index, so it reads the same itemsToRead entry as
                // driverItem.
                driverItem.Values = Converters.ConvertArrayToListObject(array, driverItem.Length, GetBit(i), driverItem.Type, byteSwap);
                driverItem.Status = 0;
            }

            return 0;
        }

        /// <summary>
        /// Ordena los items de lectura por su direccion inicial.
        /// </summary>
        public void Sort()
        {
            // ReadNext depends on ascending start addresses to merge neighbouring items into one
            // request.
            itemsToRead.Sort(CompareByStartAddress);
        }

        /// <summary>
        /// Obtiene la direccion inicial de un item de lectura.
        /// </summary>
        /// <returns>Retorna el valor del inicio del item valido.</returns>
        public int GetReadBufferStart()
        {
            // A zero rbStart means no block has been set yet, so the lowest read address is used.
            if (rbStart == 0)
            {
                rbStart = GetBufferStart();
            }

            // Addresses are kept 1-based while the request offset is 0-based, so address 40001 is
            // requested at 40000.
            return rbStart - 1;
        }

        /// <summary>
        /// Obtiene la longitud del Buffer.
        /// </summary>
        /// <returns>retorna el valor de la longitud del buffer leido.</returns>
        public int GetReadBufferLength()
        {
            return rbLenght_aux;
        }

        /// <summary>
        /// Se ejecuta que en lectura obtiene informacion desde la primera siguiente lectura.
        /// </summary>
        /// <returns>Si no hay más lecturas, retorna un false, de lo contrario retorna un true.</returns>
        public bool ReadNext()
        {
            // Nothing is left to read once every sorted item has been consumed, so the caller's
            // read loop stops here.
            if (itemsCounter >= ItemsReadCount())
            {
                return false;
            }

            // A previous call cut an item or a merged run at the packet limit, so this call
            // continues from where that cut ended instead of starting at the next item.
            if (blockFull)
            {
                rbLenght_aux = blockLeft;
                rbStart = rbStart_aux;
            }
            else
            {
                rbStart = GetItemStartAddress(itemsToRead[itemsCounter]);
                rbLenght_aux = GetItemLenght(itemsToRead[itemsCounter]);
            }

            // Each pass either cuts the current run at the packet limit or folds the next item
            // into it, so one call yields one request of at most the packet size.
            while (true)
            {
                // Long runs are split. With a packet size of 114, an item at 100 with 300
                // registers gives 100..213 now, then 214 with 186 left, then 114 at 214, then 72
                // at 328.
                if (rbLenght_aux > GetPacketSize(itemsToRead[itemsCounter]))
                {
                    rbStart_aux = rbStart + GetPacketSize(itemsToRead[itemsCounter]);
                    blockLeft = rbLenght_aux - GetPacketSize(itemsToRead[itemsCounter]);
                    rbLenght_aux = GetPacketSize(itemsToRead[itemsCounter]);
                    blockFull = true;
                    return true;
                }

                // The run fits in one packet, so the carry-over state is reset before moving on to
                // the next item.
                rbStart_aux = 0;
                blockLeft = 0;
                blockFull = false;
                itemsCounter++;

                if (itemsCounter >= ItemsReadCount())
                {
                    return true;
                }

                // When the next item starts more than one packet beyond the run start, it gets a
                // request of its own.
                if (GetItemStartAddress(itemsToRead[itemsCounter]) - rbStart > GetPacketSize(itemsToRead[itemsCounter]))
                {
                    return true;
                }

                // This relies on Sort having ordered the items. A start below the current run
                // start ends the run.
                if (GetItemStartAddress(itemsToRead[itemsCounter]) < rbStart)
                {
                    return true;
                }

                // The run grows to cover the next item's end, gap included. From 100, a float at
                // 150 with Length 2 gives 150 - 100 + 4 = 54.
                rbLenght_aux = GetItemStartAddress(itemsToRead[itemsCounter]) - rbStart + GetItemLenght(itemsToRead[itemsCounter]);
            }
        }

        /// <summary>
        /// Captura el tamaño del bloque de lectura.
        /// </summary>
        /// <param name="item">Item donde captura el tipo de registro.</param>
        /// <returns>Retorna el tamaño del bloque para registros, o el tamaño del bloque de bits para los demas tipos.</returns>
        public int GetPacketSize(DriverItem item)
        {
            // Only input and holding registers use the register packet size. Other Io values get
            // the larger one.
            if (item.Io.ToLower() == "inputregister" || item.Io.ToLower() == "holdingregister")
            {
                return PacketSizeRead;
            }

            return PacketSizeWrite;
        }

        /// <summary>
        /// Evalua si el item first es menor o mayor que el item second, y retorna el comparar ambos.
        /// </summary>
        /// <param name="first">Variable del item first.</param>
        /// <param name="second">Variable del item second.</param>
        /// <returns>Retorna la comparacion de las direcciones iniciales de ambos items</returns>
        private int CompareByStartAddress(DriverItem first, DriverItem second)
        {
            // Comparing parses the address again, and an item whose address does not parse sorts
            // as 0.
            int num = GetItemStartAddress(first);

            return num.CompareTo(GetItemStartAddress(second));
        }
    }
}
