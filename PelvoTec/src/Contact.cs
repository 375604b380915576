/*
 * Turns Outlook contacts and global address list entries into vCard 2.1 text and hands each result
 * to a DataBaseManager created for the contact item type. GenerateDataFromItems rebuilds the store
 * from objItems, building two cards per contact and keying them by EntryID. The item and folder
 * event handlers then keep that store current one contact at a time. GenerateGALInBackground joins
 * the cards for the global address list's Exchange users, remote users and distribution lists into
 * one text stored under the key "GAL". Every path fills the single customDataObject and objDBM
 * held by the base class before calling AddItemToDBM, and each method catches its own exceptions,
 * showing them only when m_bDebugMsg is set.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Text;
using Outlook2007WinFormsApp;
namespace PelvoTec
{
    /// <summary>
    /// Contact-folder subclass of ItemBase; objFolder, objFolders, objItems, bIsFirstRun, bIsLoad,
    /// customDataObject and m_bDebugMsg are fields of the base and are used here without being
    /// declared.
    /// </summary>
    public class Contact : ItemBase
    {
        /// <summary>
        /// Leaves objItems null, so it has to be assigned before GenerateDataFromItems reads
        /// objItems.Count; until then that call throws and the exception lands in its catch block.
        /// </summary>
        public Contact(string evoProfilePath, string inProfilePath)
        {
            objFolder = null;
            objFolders = null;
            objItems = null;
            bIsFirstRun = false;
            bIsLoad = false;
            // Both profile paths go to the DataBaseManager unchanged, together with
            // eItemType.Contact, and this one instance serves every method of the class.
            objDBM = new DataBaseManager(evoProfilePath, inProfilePath, eItemType.Contact);
        }

        /// <summary>
        /// Builds the full card for one contact, picture included, as one string whose lines end in
        /// a bare "\n". If a property read throws partway, the text built so far is returned
        /// without END:VCARD, and an immediate failure returns an empty string.
        /// </summary>
        private string CreateFormatString(Outlook.ContactItem inContactItem)
        {
            StringBuilder buf = new StringBuilder();

            try
            {
                buf.Append("BEGIN:VCARD\n");
                buf.Append("VERSION:2.1\n");
                // Fields go in the order last;first;middle;title;suffix, and a null property
                // formats as an empty part, so a contact with only last and first names gives
                // "N;LANGUAGE=en-US:Last;First;;;".
                buf.AppendFormat("N;LANGUAGE=en-US:{0};{1};{2};{3};{4}\n", inContactItem.LastName, inContactItem.FirstName,
                    inContactItem.MiddleName, inContactItem.Title, inContactItem.Suffix);

                // FN is written for every contact, even when FullName is null, in which case the
                // line is just "FN:".
                buf.AppendFormat("FN:{0}\n", inContactItem.FullName);

                // Each optional line below is written only when its property is non-null, so a
                // missing value leaves out the whole line rather than writing an empty one.
                if (inContactItem.NickName != null)
                {
                    buf.AppendFormat("NICKNAME:{0}\n", inContactItem.NickName);
                }


                // One non-null part out of the three is enough to write ORG, and the others become
                // empty parts; a company name alone gives "ORG:Company;;".
                if (inContactItem.CompanyName != null || inContactItem.Department != null || inContactItem.OfficeLocation != null)
                {
                    buf.AppendFormat("ORG:{0};{1};{2}\n", inContactItem.CompanyName, inContactItem.Department, inContactItem.OfficeLocation);
                }

                if (inContactItem.JobTitle != null)
                {
                    buf.AppendFormat("TITLE:{0}\n", inContactItem.JobTitle);
                }

                if (inContactItem.Body != null)
                {
                    buf.AppendFormat("NOTE:{0}\n", inContactItem.Body);
                }

                // Each Outlook number maps to a fixed set of type parameters; kinds with no
                // standard vCard type get an X-MS-TEL line instead of TEL.
                if (inContactItem.AssistantTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;VOICE;ASSISTANT:{0}\n", inContactItem.AssistantTelephoneNumber);
                }
                if (inContactItem.BusinessTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;WORK;VOICE:{0}\n", inContactItem.BusinessTelephoneNumber);
                }
                // Business and Business2 numbers both produce TEL;WORK;VOICE, so a contact with
                // both has two lines with the same parameters, told apart only by order.
                if (inContactItem.Business2TelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;WORK;VOICE:{0}\n", inContactItem.Business2TelephoneNumber);
                }
                if (inContactItem.BusinessFaxNumber != null)
                {
                    buf.AppendFormat("TEL;WORK;FAX:{0}\n", inContactItem.BusinessFaxNumber);
                }
                if (inContactItem.CallbackTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;VOICE;CALLBACK:{0}\n", inContactItem.CallbackTelephoneNumber);
                }
                if (inContactItem.CarTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;CAR:{0}\n", inContactItem.CarTelephoneNumber);
                }
                if (inContactItem.CompanyMainTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;VOICE;COMPANY:{0}\n", inContactItem.CompanyMainTelephoneNumber);
                }
                if (inContactItem.HomeTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;HOME;VOICE:{0}\n", inContactItem.HomeTelephoneNumber);
                }
                if (inContactItem.Home2TelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;HOME:{0}\n", inContactItem.Home2TelephoneNumber);
                }
                if (inContactItem.HomeFaxNumber != null)
                {
                    buf.AppendFormat("TEL;HOME;FAX:{0}\n", inContactItem.HomeFaxNumber);
                }
                if (inContactItem.ISDNNumber != null)
                {
                    buf.AppendFormat("TEL;ISDN:{0}\n", inContactItem.ISDNNumber);
                }
                if (inContactItem.MobileTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;CELL;VOICE:{0}\n", inContactItem.MobileTelephoneNumber);
                }
                if (inContactItem.OtherTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;OTHER;VOICE:{0}\n", inContactItem.OtherTelephoneNumber);
                }
                if (inContactItem.OtherFaxNumber != null)
                {
                    buf.AppendFormat("TEL;FAX:{0}\n", inContactItem.OtherFaxNumber);
                }
                if (inContactItem.PagerNumber != null)
                {
                    buf.AppendFormat("TEL;PAGER;VOICE:{0}\n", inContactItem.PagerNumber);
                }
                // The primary number carries the PREF parameter alone, with no WORK, HOME or VOICE
                // next to it.
                if (inContactItem.PrimaryTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;PREF:{0}\n", inContactItem.PrimaryTelephoneNumber);
                }
                if (inContactItem.RadioTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;VOICE;RADIO:{0}\n", inContactItem.RadioTelephoneNumber);
                }
                if (inContactItem.TTYTDDTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;TTYTDD:{0}\n", inContactItem.TTYTDDTelephoneNumber);
                }

                // SelectedMailingAddress holds one value, so at most one of the home, work and
                // other ADR lines gets PREF, and none does when it matches none of them.
                if (inContactItem.HomeAddress != null)
                {
                    if (inContactItem.SelectedMailingAddress == OlMailingAddress.olHome)
                    {
                        buf.Append("ADR;HOME;PREF:");
                    }
                    else
                    {
                        buf.Append("ADR;HOME:");
                    }
                    // ADR parts are PO box;extended;street;city;state;postal code;country, and the
                    // extended part stays empty here, so an address without a PO box comes out as
                    // ";;street;city;state;postal;country".
                    buf.AppendFormat("{0};;{1};{2};{3};{4};{5}\n",
                        inContactItem.HomeAddressPostOfficeBox, inContactItem.HomeAddressStreet,
                        inContactItem.HomeAddressCity, inContactItem.HomeAddressState, inContactItem.HomeAddressPostalCode,
                        inContactItem.HomeAddressCountry);
                }

                if (inContactItem.BusinessAddress != null)
                {
                    if (inContactItem.SelectedMailingAddress == OlMailingAddress.olBusiness)
                    {
                        buf.Append("ADR;WORK;PREF:");
                    }
                    else
                    {
                        buf.Append("ADR;WORK:");
                    }
                    // The work address, unlike home and other, puts OfficeLocation in the extended
                    // part, so that value can appear both here and in ORG.
                    buf.AppendFormat("{0};{1};{2};{3};{4};{5};{6}\n",
                        inContactItem.BusinessAddressPostOfficeBox, inContactItem.OfficeLocation,
                                        inContactItem.BusinessAddressStreet,
                        inContactItem.BusinessAddressCity, inContactItem.BusinessAddressState,
                        inContactItem.BusinessAddressPostalCode,
                        inContactItem.BusinessAddressCountry);
                }

                if (inContactItem.OtherAddress != null)
                {
                    if (inContactItem.SelectedMailingAddress == OlMailingAddress.olOther)
                    {
                        // AppendFormat with no placeholders appends the text as it is, just as
                        // Append would.
                        buf.AppendFormat("ADR;OTHER;PREF:");
                    }
                    else
                    {
                        buf.AppendFormat("ADR;OTHER:");
                    }
                    buf.AppendFormat("{0};;{1};{2};{3};{4};{5}\n", inContactItem.OtherAddressPostOfficeBox, inContactItem.OtherAddressStreet,
                        inContactItem.OtherAddressCity, inContactItem.OtherAddressState, inContactItem.OtherAddressPostalCode,
                        inContactItem.OtherAddressCountry);
                }

                if (inContactItem.Categories != null)
                {
                    buf.AppendFormat("CATEGORIES:{0}\n", inContactItem.Categories);
                }

                if (inContactItem.BusinessHomePage != null)
                {
                    buf.AppendFormat("URL;WORK:{0}\n", inContactItem.BusinessHomePage);
                }

                if (inContactItem.PersonalHomePage != null)
                {
                    buf.AppendFormat("URL;HOME:{0}\n", inContactItem.PersonalHomePage);
                }

                if (inContactItem.Profession != null)
                {
                    buf.AppendFormat("ROLE:{0}\n", inContactItem.Profession);
                }

                // A Birthday equal to 4501-01-01 at midnight leaves out the BDAY line; any other
                // value is written as eight digits in yyyyMMdd form with no time part.
                if (inContactItem.Birthday.CompareTo(new DateTime(4501, 1, 1)) != 0)
                {
                    buf.AppendFormat("BDAY:{0:yyyyMMdd}\n", inContactItem.Birthday);
                }

                // Anniversary uses the same comparison and eight-digit format as Birthday, under
                // the X-MS-ANNIVERSARY name.
                if (inContactItem.Anniversary.CompareTo(new DateTime(4501, 1, 1)) != 0)
                {
                    buf.AppendFormat("X-MS-ANNIVERSARY:{0:yyyyMMdd}\n", inContactItem.Anniversary);
                }

                // Only the first address gets PREF, and the address-type string from Outlook
                // becomes the parameter, so type "SMTP" gives "EMAIL;PREF;SMTP:" followed by the
                // address.
                if (inContactItem.Email1Address != null)
                {
                    buf.AppendFormat("EMAIL;PREF;{0}:{1}\n", inContactItem.Email1AddressType, inContactItem.Email1Address);
                }
                if (inContactItem.Email2Address != null)
                {
                    buf.AppendFormat("EMAIL;{0}:{1}\n", inContactItem.Email2AddressType, inContactItem.Email2Address);
                }
                if (inContactItem.Email3Address != null)
                {
                    buf.AppendFormat("EMAIL;{0}:{1}\n", inContactItem.Email3AddressType, inContactItem.Email3Address);
                }

                // The telex number is written as an EMAIL line with a TLX parameter, not as a TEL
                // line.
                if (inContactItem.TelexNumber != null)
                {
                    buf.AppendFormat("EMAIL;TLX:{0}\n", inContactItem.TelexNumber);
                }

                if (inContactItem.IMAddress != null)
                {
                    buf.AppendFormat("X-MS-IMADDRESS:{0}\n", inContactItem.IMAddress);
                }

                // The picture is saved beside the store output as "<EntryID>.jpg" and the card
                // only refers to that file name. EntryID is used so that each contact gets a
                // separate file. The picture is the attachment Outlook names ContactPicture.jpg.
                if (inContactItem.HasPicture == true)
                {
                    // No path separator is inserted between GetOutputPath() and the EntryID, so
                    // the picture lands where that concatenation points.
                    string picturePath = objDBM.GetOutputPath() + inContactItem.EntryID + ".jpg";
                    // Every attachment is checked; any with the matching file name is saved to the
                    // same path, so with several matches the last one saved is the one left on
                    // disk.
                    foreach (Outlook.Attachment attachment in inContactItem.Attachments)
                    {
                        if (attachment.FileName == "ContactPicture.jpg")
                        {
                            attachment.SaveAsFile(picturePath);
                        }
                    }

                    // The PHOTO line holds only the file name, relative to the output folder, and
                    // is appended whether or not a matching attachment was found.
                    buf.AppendFormat("PHOTO;VALUE=uri:{0}\n", inContactItem.EntryID + ".jpg");
                }

                if (inContactItem.ManagerName != null)
                {
                    buf.AppendFormat("X-MS-MANAGER:{0}\n", inContactItem.ManagerName);
                }

                if (inContactItem.AssistantName != null)
                {
                    buf.AppendFormat("X-MS-ASSISTANT:{0}\n", inContactItem.AssistantName);
                }

                if (inContactItem.Spouse != null)
                {
                    buf.AppendFormat("X-MS-SPOUSE:{0}\n", inContactItem.Spouse);
                }

                // The same UTC value fills both placeholders, giving yyyyMMdd, a literal T, HHmmss
                // and a literal Z, so REV is always in UTC whatever the local zone.
                buf.AppendFormat("REV:{0:yyyyMMdd}T{0:HHmmss}Z\n", inContactItem.LastModificationTime.ToUniversalTime());
                buf.Append("END:VCARD\n");
            }
            catch (System.Exception ex)
            {
                // Without the debug flag the exception is swallowed and the caller gets the
                // partial text with no sign of the failure.
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            return buf.ToString();
        }

        /// <summary>
        /// Builds the second card stored per contact: the same lines in the same order as
        /// CreateFormatString except that the picture block is absent, so no image file is written
        /// and no PHOTO line appears. A change to any field mapping has to be made in both methods
        /// to keep the two outputs matching.
        /// </summary>
        private string CreateEvoFormatString(Outlook.ContactItem inContactItem)
        {
            StringBuilder buf = new StringBuilder();

            try
            {
                buf.Append("BEGIN:VCARD\n");
                buf.Append("VERSION:2.1\n");
                // Same N layout as the full card: last;first;middle;title;suffix, with null parts
                // left empty.
                buf.AppendFormat("N;LANGUAGE=en-US:{0};{1};{2};{3};{4}\n", inContactItem.LastName, inContactItem.FirstName,
                    inContactItem.MiddleName, inContactItem.Title, inContactItem.Suffix);

                buf.AppendFormat("FN:{0}\n", inContactItem.FullName);

                if (inContactItem.NickName != null)
                {
                    buf.AppendFormat("NICKNAME:{0}\n", inContactItem.NickName);
                }


                if (inContactItem.CompanyName != null || inContactItem.Department != null || inContactItem.OfficeLocation != null)
                {
                    buf.AppendFormat("ORG:{0};{1};{2}\n", inContactItem.CompanyName, inContactItem.Department, inContactItem.OfficeLocation);
                }

                if (inContactItem.JobTitle != null)
                {
                    buf.AppendFormat("TITLE:{0}\n", inContactItem.JobTitle);
                }

                if (inContactItem.Body != null)
                {
                    buf.AppendFormat("NOTE:{0}\n", inContactItem.Body);
                }

                if (inContactItem.AssistantTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;VOICE;ASSISTANT:{0}\n", inContactItem.AssistantTelephoneNumber);
                }
                if (inContactItem.BusinessTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;WORK;VOICE:{0}\n", inContactItem.BusinessTelephoneNumber);
                }
                if (inContactItem.Business2TelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;WORK;VOICE:{0}\n", inContactItem.Business2TelephoneNumber);
                }
                if (inContactItem.BusinessFaxNumber != null)
                {
                    buf.AppendFormat("TEL;WORK;FAX:{0}\n", inContactItem.BusinessFaxNumber);
                }
                if (inContactItem.CallbackTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;VOICE;CALLBACK:{0}\n", inContactItem.CallbackTelephoneNumber);
                }
                if (inContactItem.CarTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;CAR:{0}\n", inContactItem.CarTelephoneNumber);
                }
                if (inContactItem.CompanyMainTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;VOICE;COMPANY:{0}\n", inContactItem.CompanyMainTelephoneNumber);
                }
                if (inContactItem.HomeTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;HOME;VOICE:{0}\n", inContactItem.HomeTelephoneNumber);
                }
                if (inContactItem.Home2TelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;HOME:{0}\n", inContactItem.Home2TelephoneNumber);
                }
                if (inContactItem.HomeFaxNumber != null)
                {
                    buf.AppendFormat("TEL;HOME;FAX:{0}\n", inContactItem.HomeFaxNumber);
                }
                if (inContactItem.ISDNNumber != null)
                {
                    buf.AppendFormat("TEL;ISDN:{0}\n", inContactItem.ISDNNumber);
                }
                if (inContactItem.MobileTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;CELL;VOICE:{0}\n", inContactItem.MobileTelephoneNumber);
                }
                if (inContactItem.OtherTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;OTHER;VOICE:{0}\n", inContactItem.OtherTelephoneNumber);
                }
                if (inContactItem.OtherFaxNumber != null)
                {
                    buf.AppendFormat("TEL;FAX:{0}\n", inContactItem.OtherFaxNumber);
                }
                if (inContactItem.PagerNumber != null)
                {
                    buf.AppendFormat("TEL;PAGER;VOICE:{0}\n", inContactItem.PagerNumber);
                }
                if (inContactItem.PrimaryTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;PREF:{0}\n", inContactItem.PrimaryTelephoneNumber);
                }
                if (inContactItem.RadioTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;VOICE;RADIO:{0}\n", inContactItem.RadioTelephoneNumber);
                }
                if (inContactItem.TTYTDDTelephoneNumber != null)
                {
                    buf.AppendFormat("X-MS-TEL;TTYTDD:{0}\n", inContactItem.TTYTDDTelephoneNumber);
                }

                // Address handling matches the full card, PREF placement from
                // SelectedMailingAddress included.
                if (inContactItem.HomeAddress != null)
                {
                    if (inContactItem.SelectedMailingAddress == OlMailingAddress.olHome)
                    {
                        buf.Append("ADR;HOME;PREF:");
                    }
                    else
                    {
                        buf.Append("ADR;HOME:");
                    }
                    buf.AppendFormat("{0};;{1};{2};{3};{4};{5}\n",
                        inContactItem.HomeAddressPostOfficeBox, inContactItem.HomeAddressStreet,
                        inContactItem.HomeAddressCity, inContactItem.HomeAddressState, inContactItem.HomeAddressPostalCode,
                        inContactItem.HomeAddressCountry);
                }

                if (inContactItem.BusinessAddress != null)
                {
                    if (inContactItem.SelectedMailingAddress == OlMailingAddress.olBusiness)
                    {
                        buf.Append("ADR;WORK;PREF:");
                    }
                    else
                    {
                        buf.Append("ADR;WORK:");
                    }
                    buf.AppendFormat("{0};{1};{2};{3};{4};{5};{6}\n",
                        inContactItem.BusinessAddressPostOfficeBox, inContactItem.OfficeLocation,
                                        inContactItem.BusinessAddressStreet,
                        inContactItem.BusinessAddressCity, inContactItem.BusinessAddressState,
                        inContactItem.BusinessAddressPostalCode,
                        inContactItem.BusinessAddressCountry);
                }

                if (inContactItem.OtherAddress != null)
                {
                    if (inContactItem.SelectedMailingAddress == OlMailingAddress.olOther)
                    {
                        buf.AppendFormat("ADR;OTHER;PREF:");
                    }
                    else
                    {
                        buf.AppendFormat("ADR;OTHER:");
                    }
                    buf.AppendFormat("{0};;{1};{2};{3};{4};{5}\n", inContactItem.OtherAddressPostOfficeBox, inContactItem.OtherAddressStreet,
                        inContactItem.OtherAddressCity, inContactItem.OtherAddressState, inContactItem.OtherAddressPostalCode,
                        inContactItem.OtherAddressCountry);
                }

                if (inContactItem.Categories != null)
                {
                    buf.AppendFormat("CATEGORIES:{0}\n", inContactItem.Categories);
                }

                if (inContactItem.BusinessHomePage != null)
                {
                    buf.AppendFormat("URL;WORK:{0}\n", inContactItem.BusinessHomePage);
                }

                if (inContactItem.PersonalHomePage != null)
                {
                    buf.AppendFormat("URL;HOME:{0}\n", inContactItem.PersonalHomePage);
                }

                if (inContactItem.Profession != null)
                {
                    buf.AppendFormat("ROLE:{0}\n", inContactItem.Profession);
                }

                if (inContactItem.Birthday.CompareTo(new DateTime(4501, 1, 1)) != 0)
                {
                    buf.AppendFormat("BDAY:{0:yyyyMMdd}\n", inContactItem.Birthday);
                }

                if (inContactItem.Anniversary.CompareTo(new DateTime(4501, 1, 1)) != 0)
                {
                    buf.AppendFormat("X-MS-ANNIVERSARY:{0:yyyyMMdd}\n", inContactItem.Anniversary);
                }

                if (inContactItem.Email1Address != null)
                {
                    buf.AppendFormat("EMAIL;PREF;{0}:{1}\n", inContactItem.Email1AddressType, inContactItem.Email1Address);
                }
                if (inContactItem.Email2Address != null)
                {
                    buf.AppendFormat("EMAIL;{0}:{1}\n", inContactItem.Email2AddressType, inContactItem.Email2Address);
                }
                if (inContactItem.Email3Address != null)
                {
                    buf.AppendFormat("EMAIL;{0}:{1}\n", inContactItem.Email3AddressType, inContactItem.Email3Address);
                }

                if (inContactItem.TelexNumber != null)
                {
                    buf.AppendFormat("EMAIL;TLX:{0}\n", inContactItem.TelexNumber);
                }

                if (inContactItem.IMAddress != null)
                {
                    buf.AppendFormat("X-MS-IMADDRESS:{0}\n", inContactItem.IMAddress);
                }

                // The picture block of CreateFormatString would sit before this line; here the
                // card goes straight on to the manager name.
                if (inContactItem.ManagerName != null)
                {
                    buf.AppendFormat("X-MS-MANAGER:{0}\n", inContactItem.ManagerName);
                }

                if (inContactItem.AssistantName != null)
                {
                    buf.AppendFormat("X-MS-ASSISTANT:{0}\n", inContactItem.AssistantName);
                }

                if (inContactItem.Spouse != null)
                {
                    buf.AppendFormat("X-MS-SPOUSE:{0}\n", inContactItem.Spouse);
                }

                // REV closes the card exactly as in the full version, so both cards for a contact
                // carry the same revision stamp.
                buf.AppendFormat("REV:{0:yyyyMMdd}T{0:HHmmss}Z\n", inContactItem.LastModificationTime.ToUniversalTime());
                buf.Append("END:VCARD\n");
            }
            catch (System.Exception ex)
            {
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            // As with the full card, an exception leaves a partial card without END:VCARD, and
            // that text is still returned and stored.
            return buf.ToString();
        }
        /// <summary>
        /// Builds a reduced card from an Exchange user entry: no nickname, notes, dates, home data
        /// or REV line, only what the ExchangeUser object is read for below.
        /// </summary>
        private string CreateGALFormatString(Outlook.ExchangeUser inexchUser)
        {
            StringBuilder buf = new StringBuilder();

            try
            {
                buf.Append("BEGIN:VCARD\n");
                buf.Append("VERSION:2.1\n");

                // N is written only when last name, first name or job title is set; middle and
                // suffix are always empty and JobTitle takes the title-prefix slot, giving
                // "Last;First;;JobTitle;".
                if (inexchUser.LastName != null || inexchUser.FirstName != null ||
                    inexchUser.JobTitle != null)
                {
                    buf.AppendFormat("N;LANGUAGE=en-US:{0};{1};{2};{3};{4}\n", inexchUser.LastName, inexchUser.FirstName,
                        "", inexchUser.JobTitle, "");
                }

                // FN is written for every entry, from the display name rather than first and last
                // names.
                buf.AppendFormat("FN:{0}\n", inexchUser.Name);

                if (inexchUser.CompanyName != null || inexchUser.Department != null || inexchUser.OfficeLocation != null)
                {
                    buf.AppendFormat("ORG:{0};{1};{2}\n", inexchUser.CompanyName, inexchUser.Department, inexchUser.OfficeLocation);
                }

                if (inexchUser.JobTitle != null)
                {
                    buf.AppendFormat("TITLE:{0}\n", inexchUser.JobTitle);
                }

                if (inexchUser.BusinessTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;WORK;VOICE:{0}\n", inexchUser.BusinessTelephoneNumber);
                }


                if (inexchUser.MobileTelephoneNumber != null)
                {
                    buf.AppendFormat("TEL;CELL;VOICE:{0}\n", inexchUser.MobileTelephoneNumber);
                }

                // Any one of the five address properties is enough to write ADR;WORK; the PO box
                // and country parts are always empty, no PREF is set, and OfficeLocation takes the
                // extended part.
                if (inexchUser.OfficeLocation != null || inexchUser.StreetAddress != null ||
                    inexchUser.City != null || inexchUser.StateOrProvince != null ||
                    inexchUser.PostalCode != null)
                {
                    buf.Append("ADR;WORK:");
                    buf.AppendFormat("{0};{1};{2};{3};{4};{5};{6}\n", "", inexchUser.OfficeLocation,
                        inexchUser.StreetAddress, inexchUser.City, inexchUser.StateOrProvince, inexchUser.PostalCode,"");
                }

                if (inexchUser.PrimarySmtpAddress != null)
                {
                    // The type parameter is the literal SMTP, since only PrimarySmtpAddress is
                    // read.
                    buf.AppendFormat("EMAIL;PREF;{0}:{1}\n", "SMTP", inexchUser.PrimarySmtpAddress);
                }

                if (inexchUser.Manager != null)
                {
                    // Only the manager's display name is written, taken from the Manager entry,
                    // not an address.
                    buf.AppendFormat("X-MS-MANAGER:{0}\n", inexchUser.Manager.Name);
                }

                if (inexchUser.AssistantName != null)
                {
                    buf.AppendFormat("X-MS-ASSISTANT:{0}\n", inexchUser.AssistantName);
                }

                buf.Append("END:VCARD\n");
            }
            catch (System.Exception ex)
            {
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            return buf.ToString();
        }

        /// <summary>
        /// Reads the session's global address list and stores it as one combined record rather than
        /// one record per entry. If GetGlobalAddressList returns null nothing is stored, and since
        /// the store call follows the loop, an exception on any entry means nothing at all is
        /// stored for that run.
        /// </summary>
        public void GenerateGALInBackground(Outlook.Application app)
        {
            StringBuilder sbBuf = new StringBuilder();
 
            try
            {

                Outlook.AddressList defaultGlobalAddressList = app.Session.GetGlobalAddressList();

                if (defaultGlobalAddressList != null)
                {
                    // These values stay on the shared customDataObject; the other methods here set
                    // only Content, EvoContent and EntryID, and this method leaves EvoContent as
                    // it was.
                    customDataObject.Content = "";
                    customDataObject.ItemToExport = 1;
                    customDataObject.bOutputGAL = true;

                    foreach( Outlook.AddressEntry adrEntry in defaultGlobalAddressList.AddressEntries )
                    {
                        // User and remote-user entries go through CreateGALFormatString; entries
                        // of any type other than these and distribution lists add nothing to the
                        // text.
                        if (adrEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
                            adrEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                        {
                            Outlook.ExchangeUser exchUser = adrEntry.GetExchangeUser();
                            sbBuf.Append(CreateGALFormatString(exchUser));

                        }
                        if (adrEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
                        {
                            // A distribution list gets a minimal card built inline with only FN
                            // and an SMTP address; a null Name or address concatenates as an empty
                            // value.
                            sbBuf.Append("BEGIN:VCARD\n");
                            sbBuf.Append("VERSION:2.1\n");
                            Outlook.ExchangeDistributionList DL = adrEntry.GetExchangeDistributionList();

                            sbBuf.Append("FN:" + DL.Name + "\n");

                            sbBuf.Append("EMAIL;PREF;SMTP:" + DL.PrimarySmtpAddress + "\n");
                            sbBuf.Append("END:VCARD\n");


                        }
                    }
                    // The text assigned here is every card joined end to end, in the order
                    // AddressEntries returned them.
                    customDataObject.Content = sbBuf.ToString();

                    // The fixed key "GAL" stands in for an EntryID, so each later run stores under
                    // the same key.
                    customDataObject.EntryID = "GAL";
                    objDBM.AddItemToDBM(customDataObject);
                }
            }
            catch (System.Exception ex)
            {
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }

            }
        }
    
        /// <summary>
        /// Rebuilds the store from every contact in objItems while a progress form counts them. The
        /// store is cleared first, so an exception midway leaves only the contacts handled before
        /// it, and the catch block disposes the form.
        /// </summary>
        public void GenerateDataFromItems()
        {
            
            String title ="PridaLin SYNC Contact";
            MessageForm msgF = null;
            try
            {
                // Clearing comes before the count check, so an empty folder still ends with an
                // empty store.
                objDBM.RemoveAllItem();
                int itemCount = objItems.Count;
                if (itemCount != 0)
                {
                    // The form's total is itemCount, which includes non-contact items; those are
                    // skipped without advancing the counter, so with distribution lists present
                    // the count ends below the total.
                    msgF = new MessageForm(title, "", itemCount, 0);
                    msgF.Show();
                    // A distribution list in the folder is no contact and is passed over.
                    foreach (object item in objItems)
                    {
                        // The pattern match both filters and casts, so itm is only in scope for
                        // ContactItem objects.
                        if (!(item is Outlook.ContactItem itm))
                        {
                            continue;
                        }
                        // Both cards are built fresh for each contact and written into the shared
                        // object just before AddItemToDBM, so each stored entry takes its values
                        // from this iteration.
                        customDataObject.Content = CreateFormatString(itm);
                        customDataObject.EvoContent = CreateEvoFormatString(itm);
                        // EntryID is the record key, and the event handlers use it to find a
                        // contact's record again when it is moved or changed.
                        customDataObject.EntryID = itm.EntryID;
                        objDBM.AddItemToDBM(customDataObject);
                        msgF.updateCurrentProgressNumber();
                        msgF.Redraw();
                    }
                    // Disposes the form only on the normal path; the catch block covers the
                    // exceptional one.
                    msgF.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                // An exception out of the loop still closes the form.
                if (msgF != null)
                {
                    msgF.Dispose();
                }
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        //Define the event handlers.
        public override void Folder_BeforeItemMove(object Item, Outlook.MAPIFolder MoveTo, ref bool Cancel)
        {
            // Removes the contact's record whatever the destination folder is; Cancel is not set,
            // so the move itself goes ahead.
            try
            {
                objDBM.RemoveItemFromDBM(Item);
            }
            catch (System.Exception ex)
            {
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// The direct cast means an added non-contact item throws InvalidCastException, which is
        /// caught, so nothing is stored for it.
        /// </summary>
        public override void Items_ItemAdd(object Item)
        {
            try
            {
                // Each added contact gets the same two cards and EntryID key as in
                // GenerateDataFromItems, so records made here match the full rebuild.
                customDataObject.Content = CreateFormatString((Outlook.ContactItem)Item);
                customDataObject.EvoContent = CreateEvoFormatString((Outlook.ContactItem)Item);
                customDataObject.EntryID = ((Outlook.ContactItem)Item).EntryID;
                objDBM.AddItemToDBM(customDataObject);
            }
            catch (System.Exception ex)
            {
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Updates by removing and re-adding, not editing in place; the cast comes after the
        /// removal, so a changed non-contact item is removed and then not re-added.
        /// </summary>
        public override void Items_ItemChange(object Item)
        {
            try
            {
                objDBM.RemoveItemFromDBM(Item);
                customDataObject.Content = CreateFormatString((Outlook.ContactItem)Item);
                customDataObject.EvoContent = CreateEvoFormatString((Outlook.ContactItem)Item);
                customDataObject.EntryID = ((Outlook.ContactItem)Item).EntryID;
                // Uses the same key as before the change, so the record replaces the one removed
                // at the start of this handler.
                objDBM.AddItemToDBM(customDataObject);
            }
            catch (System.Exception ex)
            {
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }
    }
   
}
