/*
 * Turns a CommandRequest into a call on SolidWorksWrapper and returns the text that becomes the
 * HTTP response body. ProcessCommand is the entry point: it rejects a null request, takes a
 * process-wide lock and hands over to Dispatch, turning any exception into an "ERROR: " string
 * instead of letting it reach the HTTP layer. Dispatch logs the request, refuses every command
 * except connectToSolidWorks until SolidWorksWrapper.swApp is set, and then picks a branch by
 * exact, case-sensitive comparison of the method name. Each branch parses its string parameters
 * into the types the wrapper expects. It then returns either the wrapper's string or a fixed "OK"
 * for calls whose result is not used here.
 */
using System;
using System.Globalization;

public static class CommandDispatcher
{
    /// <summary>
    /// Shared by every call to ProcessCommand. HandleRequest runs each HTTP request on a pool
    /// thread, so this lock makes commands reach SolidWorksWrapper one after another rather than
    /// concurrently.
    /// </summary>
    private static readonly object _lock = new object();


    
    /// <summary>
    /// Parse failures also end here as "ERROR: " plus the exception message, such as double.Parse
    /// on "abc", a null parameter or a Convert.ToInt16 value above 32767. HandleRequest then sends
    /// that text with its normal status.
    /// </summary>
    public static string ProcessCommand(CommandRequest request)
    {
        // Deserialization can yield null, and that case is answered without taking the lock.
        if (request == null)
            return "ERROR: Ungültige Anfrage";

        lock (_lock)
        {
            try
            {
                return Dispatch(request);
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }
        }
    }

    /// <summary>
    /// Runs in three stages: logging, the connection gate, then one branch per command name. A name
    /// that matches no branch falls through to "ERROR: Unbekannter Befehl".
    /// </summary>
    private static string Dispatch(CommandRequest request)
    {


        // Logs the command and all five parameters before any validation, so rejected and failing
        // requests appear on the console too.
        Console.WriteLine(
            "Befehl erhalten:");



        // Optional: alle Parameter ausgeben
        Console.WriteLine("Command: " + request.method);
        Console.WriteLine("param1: " + request.param1);
        Console.WriteLine("param2: " + request.param2);
        Console.WriteLine("param3: " + request.param3);
        Console.WriteLine("param4: " + request.param4);
        Console.WriteLine("param5: " + request.param5)

;
        // The connection check comes before name matching. While swApp is null, even an unknown
        // command gets the not-connected error rather than the unknown-command one.
        if (request.method != "connectToSolidWorks" && SolidWorksWrapper.swApp == null)
            return "ERROR: Nicht mit SolidWorks verbunden";
        else if (request.method == "connectToSolidWorks")
        {
            // Called again on every connectToSolidWorks request, also when already connected, and
            // the reply text is the same whatever the wrapper did.
            SolidWorksWrapper.connectToSolidWorks();
            return "Befehl ausgeführt";
        }
        //basics
        else if (request.method == "base_createNew")
            return SolidWorksWrapper.base_createNew(request.param1);
        else if (request.method == "base_close")
        {
            // Wrapper calls without a used result are answered with a fixed "OK". An exception
            // thrown inside them still becomes an "ERROR: " reply through ProcessCommand.
            SolidWorksWrapper.base_close(request.param1);
            return "OK";
        }
        else if (request.method == "base_save")
        {
            // param2 goes through Convert.ToInt16. An empty string throws FormatException and a
            // value outside -32768..32767 throws OverflowException, so both come back as an error
            // reply and the save is not attempted.
            SolidWorksWrapper.base_save(request.param1, Convert.ToInt16(request.param2));
            return "OK";
        }
        else if (request.method == "base_open")
            return SolidWorksWrapper.base_open(request.param1, Convert.ToInt16(request.param2));

        else if (request.method == "base_changeConfig")
            return SolidWorksWrapper.base_changeConfig(request.param1);

        //grundlegende skizzen und extrude

        else if (request.method == "sketch_create")
        {

            SolidWorksWrapper.sketch_create(request.param1);
            return "OK";
        }
        else if (request.method == "sketch_close")
        {
            SolidWorksWrapper.sketch_close();
            return "OK";
        }
        else if (request.method == "sketch_getOrigin")
        {

            return SolidWorksWrapper.sketch_getOrigin();
        }

        else if (request.method == "sketch_getSelectedLine")
        {
            return SolidWorksWrapper.sketch_getSelectedLine();
        }



        else if (request.method == "sketch_drawLine")
        {
            // Coordinates are parsed with the invariant culture, so "1.5" means one and a half
            // even on a machine with German number settings. A client sending "1,5" gets 15,
            // because the comma is read as a thousands separator.
            double x1 = double.Parse(request.param1, CultureInfo.InvariantCulture);
            double y1 = double.Parse(request.param2, CultureInfo.InvariantCulture);
            double x2 = double.Parse(request.param3, CultureInfo.InvariantCulture);
            double y2 = double.Parse(request.param4, CultureInfo.InvariantCulture);

            return SolidWorksWrapper.sketch_drawLine(x1, y1, x2, y2);
        }

        else if (request.method == "sketch_drawPoint")
        {
            double x = double.Parse(request.param1, CultureInfo.InvariantCulture);
            double y = double.Parse(request.param2, CultureInfo.InvariantCulture);

            return SolidWorksWrapper.sketch_drawPoint(x, y);
        }

        else if (request.method == "sketch_drawSpline")
        {
            // The spline, circle and arc branches pass their parameters on as raw strings; this
            // method does no number parsing for them.
            return SolidWorksWrapper.sketch_drawSpline(request.param1);


        }

        else if (request.method == "sketch_drawCircle")
        {
            return SolidWorksWrapper.sketch_drawCircle(request.param1, request.param2, request.param3);
        }

        else if (request.method == "sketch_drawArc")
        {
            return SolidWorksWrapper.sketch_drawArc(request.param1, request.param2, request.param3, request.param4, request.param5);
        }

        else if (request.method == "sketch_drawSechseck")
        {
            // All three hexagon values are parsed before the call. One unparsable value aborts the
            // branch, so the wrapper is not called at all.
            SolidWorksWrapper.sketch_drawSechseck(double.Parse(request.param1, CultureInfo.InvariantCulture), double.Parse(request.param2, CultureInfo.InvariantCulture), double.Parse(request.param3, CultureInfo.InvariantCulture));
            return "OK";
        }

        else if (request.method == "sketch_drawSlot")
        {
            // All five slot values are parsed up front, so param1 to param5 must all be present
            // and numeric, or nothing is passed on.
            SolidWorksWrapper.sketch_drawSlot(double.Parse(request.param1, CultureInfo.InvariantCulture), double.Parse(request.param2, CultureInfo.InvariantCulture), double.Parse(request.param3, CultureInfo.InvariantCulture), double.Parse(request.param4, CultureInfo.InvariantCulture), double.Parse(request.param5, CultureInfo.InvariantCulture));
            return "OK";
        }

        else if (request.method == "sketch_drawAchse")
            return SolidWorksWrapper.sketch_drawAchse();

        else if (request.method == "sketch_trimLines")
        {
            return SolidWorksWrapper.sketch_trimLines(request.param1, request.param2, request.param3, request.param4);
        }
        else if (request.method == "sketch_createFillet")
        {
            SolidWorksWrapper.sketch_createFillet(request.param1, request.param2, request.param3);
            return "OK";
        }

        else if (request.method == "sketch_addConstraint")
        {
            SolidWorksWrapper.sketch_addConstraint(request.param1, request.param2, request.param3, request.param4);
            return "OK";
        }
        else if (request.method == "sketch_addDimension")
        {
            SolidWorksWrapper.sketch_addDimension(request.param1, request.param2, request.param3);
            return "OK";
        }
        else if (request.method == "sketch_getPointOfLine")
        {
            return SolidWorksWrapper.sketch_getPointOfLine(request.param1, request.param2);


        }
        else if (request.method == "sketch_getPointCordOfLine")
        {
            return SolidWorksWrapper.sketch_getPointCordOfLine(request.param1, request.param2);


        }




        //Zusamenbau
        else if (request.method == "assembly_addPart")
        {

            return SolidWorksWrapper.assembly_addPart(request.param1, Convert.ToInt16(request.param2));
        }
        else if (request.method == "assembly_addNormteil")
        {
            return SolidWorksWrapper.assembly_addNormteil(request.param1, request.param2);
        }
        else if (request.method == "assembly_selectFaceExtreme")
        {

            return SolidWorksWrapper.assembly_selectFaceExtreme(request.param1, Convert.ToInt16(request.param2), Convert.ToInt16(request.param3));
        }
        else if (request.method == "assembly_selectFaceOnPosition")
        {

            // param1 goes to the wrapper unchanged as a string, while param2 to param4 become x, y
            // and z.
            double x = double.Parse(request.param2, CultureInfo.InvariantCulture);
            double y = double.Parse(request.param3, CultureInfo.InvariantCulture);
            double z = double.Parse(request.param4, CultureInfo.InvariantCulture);

            return SolidWorksWrapper.assembly_selectFaceOnPosition(request.param1, x, y, z);
        }
        else if (request.method == "assembly_selectCylinderOnPosition")
        {
            // 🔥 WICHTIG: Parsing mit InvariantCulture!
            double x = double.Parse(request.param2, CultureInfo.InvariantCulture);
            double y = double.Parse(request.param3, CultureInfo.InvariantCulture);
            double z = double.Parse(request.param4, CultureInfo.InvariantCulture);
            double r = double.Parse(request.param5, CultureInfo.InvariantCulture);

            // The wrapper takes the radius before the coordinates, so param5 moves to the second
            // argument. For example, param2..param5 = "10", "0", "5", "3" calls the wrapper with
            // r=3, x=10, y=0, z=5.
            return SolidWorksWrapper.assembly_selectCylinderOnPosition(
                request.param1,
                r,
                x,
                y,
                z
            );
        }
        else if (request.method == "assembly_selectSmallestCylinder")
        {
            // 🔥 WICHTIG: Parsing mit InvariantCulture!
            double x = double.Parse(request.param2, CultureInfo.InvariantCulture);
            double y = double.Parse(request.param3, CultureInfo.InvariantCulture);
            double z = double.Parse(request.param4, CultureInfo.InvariantCulture);
            // Parsed as Int16 and then widened to int, so count is limited to -32768..32767 even
            // though the variable is an int.
            int count = Convert.ToInt16(request.param5);


            return SolidWorksWrapper.assembly_selectSmallestCylinder(
                request.param1,
                x,
                y,
                z,
                count

            );
        }


        else if (request.method == "assembly_addConstraint")
        {

            return SolidWorksWrapper.assembly_addConstraint(request.param1);
        }
        else if (request.method == "assembly_changeColorOfPart")
        {
            double r = double.Parse(request.param2, CultureInfo.InvariantCulture);
            double g = double.Parse(request.param3, CultureInfo.InvariantCulture);
            double b = double.Parse(request.param4, CultureInfo.InvariantCulture);
            return SolidWorksWrapper.assembly_changeColorOfPart(request.param1, r, g, b);
        }

        else if (request.method == "assembly_getAllParts")
        {
            return SolidWorksWrapper.assembly_getAllParts();
        }

        else if (request.method == "assembly_getSpezialAttributeOnPart")
        {
            return SolidWorksWrapper.assembly_getSpezialAttributeOnPart();
        }

        //weitere erweiterte funktionen:

        else if (request.method == "part_changeDimension")
        {

            // Only the new value in param2 is parsed; param1 is passed on as a string.
            double value = double.Parse(request.param2, CultureInfo.InvariantCulture);
            SolidWorksWrapper.part_changeDimension(request.param1, value);
            return "OK";
        }
        else if (request.method == "part_changeRadius")
        {

            double value = double.Parse(request.param2, CultureInfo.InvariantCulture);
            SolidWorksWrapper.part_changeRadius(request.param1, value);
            return "OK";
        }

        else if (request.method == "part_revolve")
        {

            return SolidWorksWrapper.part_revolve();
        }

       

        else if (request.method == "part_createPlane")
        {

            return SolidWorksWrapper.part_createPlane(Convert.ToInt16(request.param1), request.param2, double.Parse(request.param3, CultureInfo.InvariantCulture));
        }
        else if (request.method == "part_extrude")
        {
            // param1 is required, while param2 and param3 are optional, and only an exact empty
            // string keeps their defaults. For example, { param1: "12.5" } calls
            // part_extrude(12.5, 1, 0), while param2 "2" and param3 "4" give part_extrude(12.5, 2,
            // 4).
            double d2 = double.Parse(request.param1, CultureInfo.InvariantCulture);
            double d1 = 0;   //in Spiegel-Extrusion relevant
            int typ = 1;
            if (request.param2 != "")
                typ = Convert.ToInt16(request.param2);
            if (request.param3 != "")
                d1 = double.Parse(request.param3, CultureInfo.InvariantCulture);
            return SolidWorksWrapper.part_extrude(d2, typ, d1);
        }
        else if (request.method == "part_ExtrusionAusgeformt")
        {
            
            return SolidWorksWrapper.part_ExtrusionAusgeformt();
        }
        else if (request.method == "part_CutAusgeformt")
        {

            return SolidWorksWrapper.part_CutAusgeformt();
        }

        else if (request.method == "part_searchCylinderOnPosition")
        {
            // 🔥 WICHTIG: Parsing mit InvariantCulture!
            double x = double.Parse(request.param1, CultureInfo.InvariantCulture);
            double y = double.Parse(request.param2, CultureInfo.InvariantCulture);
            double z = double.Parse(request.param3, CultureInfo.InvariantCulture);
            double r = double.Parse(request.param4, CultureInfo.InvariantCulture);

            // As in the assembly variant, the radius moves to the front: param4 becomes the first
            // argument and param1..param3 become the coordinates.
            return SolidWorksWrapper.part_searchCylinderOnPosition(
                r,
                x,
                y,
                z
            );
        }


        else if (request.method == "part_hideFeature")
        {

            return SolidWorksWrapper.part_hideFeature(request.param1);
        }

        else if (request.method == "part_cut")
        {
            // Unlike part_extrude, the type code in param3 has no default. An empty param3 makes
            // Convert.ToInt16 throw before the wrapper is called, whereas an empty param2 just
            // leaves d1 at 0.
            double value = double.Parse(request.param1, CultureInfo.InvariantCulture);
            double d1 = 0;   //in Spiegel-Extrusion relevant
            if (request.param2 != "")
                d1 = double.Parse(request.param2, CultureInfo.InvariantCulture);
            return SolidWorksWrapper.part_cut(value, d1, Convert.ToInt16(request.param3));
        }

        else if (request.method == "part_createRadius")
        {

            return SolidWorksWrapper.part_createRadius(request.param1, double.Parse(request.param2, CultureInfo.InvariantCulture));
        }
        else if (request.method == "part_circularpattern")
        {

            // Only param1 is converted, to Int16; param2 to param5 reach the wrapper as strings.
            return SolidWorksWrapper.part_circularpattern(Convert.ToInt16(request.param1), request.param2, request.param3, request.param4, request.param5);
        }

        else if (request.method == "part_createThread")
        {

            // param3 stays a string, between three numbers that are parsed with the invariant
            // culture.
            return SolidWorksWrapper.part_createThread(double.Parse(request.param1, CultureInfo.InvariantCulture), double.Parse(request.param2, CultureInfo.InvariantCulture), request.param3, double.Parse(request.param4, CultureInfo.InvariantCulture));
        }
        else if (request.method == "part_createHole")
        {

            return SolidWorksWrapper.part_createHole(double.Parse(request.param1, CultureInfo.InvariantCulture), double.Parse(request.param2, CultureInfo.InvariantCulture));
        }

        else if (request.method == "part_searchEdgeOnPoint")
        {

            return SolidWorksWrapper.part_searchEdgeOnPoint(request.param1, double.Parse(request.param2, CultureInfo.InvariantCulture), double.Parse(request.param3, CultureInfo.InvariantCulture), double.Parse(request.param4, CultureInfo.InvariantCulture));
        }
        else if (request.method == "part_searchFaceOnPoint")
        {

            return SolidWorksWrapper.part_searchFaceOnPoint(double.Parse(request.param1, CultureInfo.InvariantCulture), double.Parse(request.param2, CultureInfo.InvariantCulture), double.Parse(request.param3, CultureInfo.InvariantCulture));
        }
        else if (request.method == "part_changeConfiguration")
        {
            return SolidWorksWrapper.part_changeConfiguration(request.param1);
        }
        else if (request.method == "part_getFacesOfFeature")
        {
            return SolidWorksWrapper.part_getFacesOfFeature(request.param1);
        }
        else if (request.method == "part_addNewConfiguration")
        {
            return SolidWorksWrapper.part_addNewConfiguration(request.param1);
        }


        // Simulation
        if (request.method == "assembly_getPartInAssembly")
        {
            return SolidWorksWrapper.assembly_getPartInAssembly(request.param1, request.param2);
        }
        else if (request.method == "sim_readStress")
        {
            // The wrapper's numeric result is formatted with the invariant culture, so the client
            // receives a decimal point, for example 123.5 rather than 123,5.
            return SolidWorksWrapper.sim_readStress(request.param1).ToString(CultureInfo.InvariantCulture);
        }


        //KBE
        else if (request.method == "addSpezialAttribute")
        {
            SolidWorksWrapper.addSpezialAttribute(request.param1);
            return "OK";
        }


        else if (request.method == "connectSpezialAttribute")
        {
            // All five parameters are passed as strings, and the reply is "OK" whatever the
            // wrapper does with them.
            SolidWorksWrapper.connectSpezialAttribute(request.param1, request.param2, request.param3, request.param4, request.param5);
            return "OK";
        }


        else if (request.method == "getSpezialAttributeOnFace")
        {

            return SolidWorksWrapper.getSpezialAttributeOnFace(request.param1);
        }

        else if (request.method == "assembly_getSpezialAttributeOnFace")
        {

            return SolidWorksWrapper.assembly_getSpezialAttributeOnFace(request.param1, request.param2);
        }

        else if (request.method == "assembly_selectFace")
        {
            SolidWorksWrapper.assembly_selectFace(request.param1, request.param2);
            return "OK";
        }
        else
            return "ERROR: Unbekannter Befehl";

    }
}
