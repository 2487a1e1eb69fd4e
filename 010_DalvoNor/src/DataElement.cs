/*
 * Holds a fixed-size byte buffer filled in chunks, with its originating XML message and data type,
 * and decodes it as UTF-8.
 */
using System;
using System.Text;

public class DataElement
{
    public enum DataTypes
    {
	    REPORT
    }
    private byte[] dataArray;
    public string origMessageXML;
    public DataTypes dtype;

    public byte[] DataArray
    {
	    get
	    {
		    return this.dataArray;
	    }
    }
    public int expSize = 0;
    /**
     * @param size - the size of the data in bytes
     */
    public DataElement(int size, string msg, DataTypes type)
    {
	    this.expSize = size;
	    this.dataArray = new byte[expSize];
	    this.origMessageXML = msg;
	    this.dtype = type;
    }

    public void AddToDataArray(byte[] bytes, int position, int length)
    {
	    // Copies from the start of bytes; position plus length must fit within expSize or
	    // Array.Copy throws.
	    Array.Copy(bytes, 0, this.dataArray, position, length);
    }

    public string ConvertDataToString()
    {
	    return Encoding.UTF8.GetString(this.dataArray);
    }
}
