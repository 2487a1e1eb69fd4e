/*
 * Describes one print destination with its network address and capabilities as a virtual data
 * contract. The capability values are stored as raw byte or short members with protected setters,
 * and these raw members are what gets serialized. The public Printer* properties at the end cast
 * those numbers to and from PrinterOptions enums and carry no [DataMember], so they add nothing to
 * the wire format. Code outside the class hierarchy changes capabilities only through those typed
 * wrappers.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class Printer
    {
        [DataMember]
        public virtual int        ID                { get; set; }
        
        [DataMember]
        public virtual string     Name              { get; set; }
        
        [DataMember]
        public virtual string     AETitle           { get; set; }
        
        /// <summary>
        /// Plain string with no format check here; Port is likewise an int with no range check.
        /// </summary>
        [DataMember]
        public virtual string     IPAddress         { get; set; }
        
        [DataMember]
        public virtual int        Port              { get; set; }

        /// <summary>
        /// Protected setter, so code outside Printer and its subclasses sets this through
        /// PrinterFilmOrientations.
        /// </summary>
        [DataMember]
        public virtual byte       FilmOrientations  { get; protected set; }

        /// <summary>
        /// Short rather than byte, as FilmDestinations is too, so these two hold 16-bit values.
        /// </summary>
        [DataMember]
        public virtual short      ImageFormats      { get; protected set; }
        
        [DataMember]
        public virtual byte       PrintPriorities   { get; protected set; }
        
        [DataMember]
        public virtual byte       BorderDensities   { get; protected set; }
        
        [DataMember]
        public virtual byte       SmoothingTypes    { get; protected set; }
        
        [DataMember]
        public virtual byte       MagnificationTypes { get; protected set; }
        
        [DataMember]
        public virtual byte       MediumTypes       { get; protected set; }
        
        [DataMember]
        public virtual byte       FilmSizes         { get; protected set; }
        
        /// <summary>
        /// The Supports* flags are plain bools with public setters, unlike the protected capability
        /// numbers above.
        /// </summary>
        [DataMember]
        public virtual bool       Supports12Bit     { get; set; }
        
        [DataMember]
        public virtual bool       SupportsImageSize { get; set; }
        
        [DataMember]
        public virtual bool       SupportsDecimateCrop { get; set; }

        [DataMember]
        public virtual bool       SupportsTrim      { get; set; }

        [DataMember]
        public virtual bool       SupportsTrueSize  { get; set; }

        /// <summary>
        /// The four border widths are nullable doubles, so an unset side stays null rather than 0.
        /// </summary>
        [DataMember]
        public virtual double?    TopBorderWidth    { get; set; }

        [DataMember]
        public virtual double?    BottomBorderWidth { get; set; }

        [DataMember]
        public virtual double?    LeftBorderWidth   { get; set; }

        [DataMember]
        public virtual double?    RightBorderWidth  { get; set; }

        [DataMember]
        public virtual short      FilmDestinations  { get; protected set; }

        /// <summary>
        /// Not a [DataMember] and with no backing field: it only reinterprets BorderDensities.
        /// After deserialization it returns whatever number came over the wire, even one the enum
        /// does not name.
        /// </summary>
        public PrinterOptions.BorderDensities PrinterBorderDensities
        {
            get
            {
                return (PrinterOptions.BorderDensities)BorderDensities;
            }
            set
            {
                // In an unchecked context (byte)value keeps only the low 8 bits, so an underlying
                // number of 300 would be stored as 44; values from 0 to 255 come back unchanged
                // through the getter.
                BorderDensities = (byte)value;
            }
        }
        
        /// <summary>
        /// Same pattern as above: the getter casts the stored byte to the enum, and the setter
        /// narrows it back to a byte.
        /// </summary>
        public PrinterOptions.FilmSizes PrinterFilmSizes
        {
            get
            {
                return (PrinterOptions.FilmSizes)FilmSizes;
            }
            set
            {
                FilmSizes = (byte)value;
            }
        }

        public PrinterOptions.ImageFormats PrinterImageFormats
        {
            get
            {
                return (PrinterOptions.ImageFormats)ImageFormats;
            }
            set
            {
                // Casts to short to match the 16-bit ImageFormats field, so values up to 32767
                // survive the round trip.
                ImageFormats = (short)value;
            }
        }

        public PrinterOptions.MediumTypes PrinterMediumTypes
        {
            get
            {
                return (PrinterOptions.MediumTypes)MediumTypes;
            }
            set
            {
                MediumTypes = (byte)value;
            }
        }

        public PrinterOptions.MagnificationTypes PrinterMagnificationTypes
        {
            get
            {
                return (PrinterOptions.MagnificationTypes)MagnificationTypes;
            }
            set
            {
                MagnificationTypes = (byte)value;
            }
        }
        
        public PrinterOptions.SmoothingTypes PrinterSmoothingTypes
        {
            get
            {
                return (PrinterOptions.SmoothingTypes)SmoothingTypes;
            }
            set
            {
                SmoothingTypes = (byte)value;
            }
        }

        public PrinterOptions.PrintPriorities PrinterPrintPriorities
        {
            get
            {
                return (PrinterOptions.PrintPriorities)PrintPriorities;
            }
            set
            {
                PrintPriorities = (byte)value;
            }
        }

        /// <summary>
        /// Like the other wrappers, it does no range check, so any stored byte is accepted on read.
        /// </summary>
        public PrinterOptions.FilmOrientations PrinterFilmOrientations
        {
            get
            {
                return (PrinterOptions.FilmOrientations)FilmOrientations;
            }
            set
            {
                FilmOrientations = (byte)value;
            }
        }

        public PrinterOptions.FilmDestinations PrinterFilmDestinations
        {
            get
            {
                return (PrinterOptions.FilmDestinations)FilmDestinations;
            }
            set
            {
                // Same 16-bit cast as PrinterImageFormats.
                FilmDestinations = (short)value;
            }
        }
    }
}
