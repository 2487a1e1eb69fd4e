/*
 * Defines a session-bound WCF contract that creates, reads, updates and deletes printers by Int32
 * ID.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract (SessionMode = SessionMode.Required, Name = "PrinterData")]
    public interface IPrinterData
    {
        [OperationContract(Name = "Prnt_05_03_01")]
        List<PrinterInfo> ReadPrinters();
        /// <summary>
        /// Returns one PrinterInfo for an ID, while the call above returns them all.
        /// </summary>
        [OperationContract(Name = "Prnt_05_03_02")]
        PrinterInfo ReadPrinter(Int32 id);
        [OperationContract(Name = "Prnt_05_03_03")]
        void DeletePrinter(Int32 id);
        /// <summary>
        /// Update and create both take the Printer type, not PrinterInfo.
        /// </summary>
        [OperationContract(Name = "Prnt_05_03_04")]
        void UpdatePrinter(Printer printer);
        [OperationContract(Name = "Prnt_05_03_05")]
        void CreatePrinter(Printer printer);
    }
}
