<?xml version="1.0" encoding="UTF-8"?>
<!--
  Turns the ToXml output of WaypointCollection (gpswaypoints), RouteCollection (gpsroutes) and
  TracklogCollection (gpstracklogs) into KML: one Placemark with a Point per waypoint, and one
  Placemark with a LineString per route (its waypoints in order) and per tracklog (its
  trackpoints in order). Coordinates are longitude,latitude,altitude. The colours are written as
  passed in; the caller builds them.
-->
<xsl:stylesheet version="1.0"
    xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns="http://www.opengis.net/kml/2.2">

  <xsl:output method="xml" indent="yes" encoding="UTF-8"/>

  <xsl:param name="lineColor" select="'FFFFFFFF'"/>
  <xsl:param name="polyColor" select="'FFFFFFFF'"/>
  <xsl:param name="lineWidth" select="1"/>

  <xsl:template match="/">
    <kml>
      <Document>
        <Style id="gpsStyle">
          <LineStyle>
            <color><xsl:value-of select="$lineColor"/></color>
            <width><xsl:value-of select="$lineWidth"/></width>
          </LineStyle>
          <PolyStyle>
            <color><xsl:value-of select="$polyColor"/></color>
          </PolyStyle>
        </Style>
        <xsl:apply-templates select="gpswaypoints/gpswaypoint"/>
        <xsl:apply-templates select="gpsroutes/gpsroute"/>
        <xsl:apply-templates select="gpstracklogs/gpstracklog"/>
      </Document>
    </kml>
  </xsl:template>

  <xsl:template match="gpswaypoint">
    <Placemark>
      <name><xsl:value-of select="identifier"/></name>
      <description><xsl:value-of select="comment"/></description>
      <styleUrl>#gpsStyle</styleUrl>
      <Point>
        <coordinates><xsl:apply-templates select="." mode="coordinates"/></coordinates>
      </Point>
    </Placemark>
  </xsl:template>

  <xsl:template match="gpsroute">
    <Placemark>
      <name><xsl:value-of select="identifier"/></name>
      <description><xsl:value-of select="comment"/></description>
      <styleUrl>#gpsStyle</styleUrl>
      <LineString>
        <coordinates><xsl:apply-templates select="gpswaypoints/gpswaypoint" mode="coordinates"/></coordinates>
      </LineString>
    </Placemark>
  </xsl:template>

  <xsl:template match="gpstracklog">
    <Placemark>
      <name><xsl:value-of select="identifier"/></name>
      <styleUrl>#gpsStyle</styleUrl>
      <LineString>
        <coordinates><xsl:apply-templates select="gpstrackpoints/gpstrackpoint" mode="coordinates"/></coordinates>
      </LineString>
    </Placemark>
  </xsl:template>

  <!-- One "lon,lat,alt" tuple; tuples after the first are separated by a space. -->
  <xsl:template match="gpswaypoint|gpstrackpoint" mode="coordinates">
    <xsl:if test="position() &gt; 1"><xsl:text> </xsl:text></xsl:if>
    <xsl:value-of select="concat(longitude, ',', latitude, ',', altitude)"/>
  </xsl:template>

</xsl:stylesheet>
